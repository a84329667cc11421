/*
 * Builds a new CreditNote from an Invoice or a CashBill by copying customer, salesperson, tax
 * table, currency and per-line product data. The Invoice overload takes the note type from its
 * caller and links the note to the invoice. The CashBill overload always produces a SalesReturn
 * note and keeps only the source document number. Each source line yields one CreditNoteLine,
 * added in source order. Any Serials list held in a source line's dynamic properties is carried
 * over.
 */
using System;
using System.Collections.Generic;
using Grassland.Enterprise.Domain;

using Grassland.Foundation;

namespace ObsaLin.Applications
{
    public class CreditNoteGenerator
    {
        public static CreditNote Generate(Invoice item,CreditNoteType type)
        {
            var cr = new CreditNote();
            // Both the id and the object are set, so the note holds the invoice itself as well as
            // its key.
            cr.InvoiceId = item.Id;
            cr.Invoice = item;
            cr.InvoiceDocumentId = item.Document.DocumentId;
            cr.CustomerId = item.CustomerId;
            cr.CustomerName = item.CustomerName;
            cr.CustomerContactPerson = item.CustomerContactPerson;
            cr.BillTo = item.BillTo;
            cr.CustomerFax = item.CustomerFax;
            cr.CustomerPhone = item.CustomerPhone;
            cr.CustomerEmail = item.CustomerEmail;
  
            cr.SalesPersonId = item.SalesPersonId;
            cr.SalesPersonName = item.SalesPersonName;

            cr.Type = type;
            cr.TaxTableUsedId = item.TaxTableUsedId;
            
            // An invoice with no lines gives a note with no lines; the currency fields below are
            // still copied.
            foreach (var itemLine in item.InvoiceLines)
            {
                var crl = new CreditNoteLine();
                crl.ProductId = itemLine.ProductId;
                crl.Order = itemLine.Order;
                crl.No = itemLine.No;
                crl.Item = itemLine.Item;
                crl.Description = itemLine.Description;
                crl.Quantity = itemLine.Quantity;
                crl.Unit = itemLine.Unit;
                

                crl.TaxChargeCode = itemLine.TaxChargeCode;

                // For example, a source line with UnitValue 12.50 gives UnitValue 12.50 on a
                // SalesReturn note, but PreviousUnitValue 12.50 with UnitValue left unset on any
                // other type.
                if (cr.Type == CreditNoteType.SalesReturn)
                {
                    crl.UnitValue = itemLine.UnitValue;
                }
                else
                {
                    crl.PreviousUnitValue = itemLine.UnitValue;
                }
                cr.CreditNoteLines.Add(crl);

                // Serials are set on the new line only when the source line has that property, so
                // lines without serials carry none.
                if (itemLine.Dynamic.ContainsProperty("Serials"))
                {
                    crl.Dynamic.SetProperty("Serials",itemLine.Dynamic.GetProperty<List<String>>("Serials"));
                }
            }
            // Totals are taken from the source as they stand and are not recomputed from the new
            // lines.
            cr.Currency.ForeignCurrencyId = item.Currency.ForeignCurrencyId;
            cr.Currency.ForeignTotal = item.Currency.ForeignTotal;
            cr.Currency.Rate = item.Currency.Rate;
            cr.Currency.Symbol = item.Currency.Symbol;
            cr.Currency.Total = item.Currency.Total;
            return cr;
        }
        /// <summary>
        /// No InvoiceId or Invoice is set, so the note refers to the cash bill only through
        /// InvoiceDocumentId. Because the type is fixed to SalesReturn, UnitValue is always copied.
        /// </summary>
        public static CreditNote Generate(CashBill item)
        {
            var cr = new CreditNote();
            cr.InvoiceDocumentId = item.Document.DocumentId;
            cr.CustomerId = item.CustomerId;
            cr.CustomerName = item.CustomerName;
            cr.CustomerContactPerson = item.CustomerContactPerson;
            cr.BillTo = item.BillTo;
            cr.CustomerFax = item.CustomerFax;
            cr.CustomerPhone = item.CustomerPhone;
            cr.CustomerEmail = item.CustomerEmail;

            cr.SalesPersonId = item.SalesPersonId;
            cr.SalesPersonName = item.SalesPersonName;
            cr.TaxTableUsedId = item.TaxTableUsedId;
            cr.Type = CreditNoteType.SalesReturn;
            foreach (var itemLine in item.CashBillLines)
            {
                var crl = new CreditNoteLine();
                crl.ProductId = itemLine.ProductId;
                crl.Order = itemLine.Order;
                crl.No = itemLine.No;
                crl.Item = itemLine.Item;
                crl.Description = itemLine.Description;
                crl.Quantity = itemLine.Quantity;
                crl.Unit = itemLine.Unit;
                crl.UnitValue = itemLine.UnitValue;

                crl.TaxChargeCode = itemLine.TaxChargeCode;


                cr.CreditNoteLines.Add(crl);
                if (itemLine.Dynamic.ContainsProperty("Serials"))
                {
                    crl.Dynamic.SetProperty("Serials", itemLine.Dynamic.GetProperty<List<String>>("Serials"));
                }
            }
            cr.Currency.ForeignCurrencyId = item.Currency.ForeignCurrencyId;
            cr.Currency.ForeignTotal = item.Currency.ForeignTotal;
            cr.Currency.Rate = item.Currency.Rate;
            cr.Currency.Symbol = item.Currency.Symbol;
            cr.Currency.Total = item.Currency.Total;
            return cr;
        }
    }
}
