/*
 * Builds a new Invoice from a Quotation. It copies the customer, terms, remark, sales person and
 * tax table from the header, records the source quotation's Id, and copies two optional dynamic
 * properties. It then appends one InvoiceLine per QuotationLine, in the same order. Nothing is
 * saved here; the filled invoice is returned to the caller.
 */
using System;
using System.Collections.Generic;
using Grassland.Enterprise.Domain;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Enterprise.Applications;

namespace ObsaLin.Applications
{
    /// <summary>
    /// 报价单转发票
    /// </summary>
    public class QuotationInvoiceConverter
    {
        /// <summary>
        /// 转换函数
        /// </summary>
        /// <param name="quotation"></param>
        /// <returns></returns>
        public static Invoice Convert(Quotation quotation) {
            Invoice invoice = new Invoice();
            invoice.OrderNo = quotation.OrderNo;                  // 单号
            invoice.CustomerId = quotation.CustomerId;            // 客户
            invoice.CustomerName = quotation.CustomerName;        // 客户名
            invoice.BillTo = quotation.BillTo;
            invoice.CustomerContactPerson = quotation.CustomerContactPerson;
            invoice.CustomerFax = quotation.CustomerFax;
            invoice.CustomerPhone = quotation.CustomerPhone;
            invoice.CustomerEmail = quotation.CustomerEmail;
            // The quotation's terms and their parameter become the invoice terms.
            invoice.InvoiceTerms = quotation.QuotationTerms;
            invoice.InvoiceTermsParameter = quotation.QuotationTermsParameter;
            invoice.Document.Remark = quotation.Document.Remark;
            // Keeps a link from the invoice back to the quotation it came from.
            invoice.QuotationId = quotation.Id;               // 报价单ID
            invoice.SalesPersonId = quotation.SalesPersonId;
            invoice.SalesPersonName = quotation.SalesPersonName;
            invoice.TaxTableUsedId = quotation.TaxTableUsedId;
            // Each dynamic property is copied only when the quotation has it, so an invoice made
            // from a quotation without it has no such entry. LinkedDocument is read as a string
            // and LinkedDocumentId as an int.
            if (GrasslandDynamicHelper.ContainsProperty(quotation.Dynamic, "LinkedDocument"))
            {
                GrasslandDynamicHelper.SetProperty(invoice.Dynamic, "LinkedDocument", GrasslandDynamicHelper.GetProperty<string>(quotation.Dynamic, "LinkedDocument"));
            }
            if (GrasslandDynamicHelper.ContainsProperty(quotation.Dynamic, "LinkedDocumentId"))
            {
                GrasslandDynamicHelper.SetProperty(invoice.Dynamic, "LinkedDocumentId", GrasslandDynamicHelper.GetProperty<int>(quotation.Dynamic, "LinkedDocumentId"));
            }

            // A quotation with no lines gives an invoice with no lines.
            foreach (QuotationLine ql in quotation.QuotationLines) {
                InvoiceLine il = new InvoiceLine();
                il.Description = ql.Description;            // 说明
                il.Item = ql.Item;                          // 代码           
                il.UnitValue = ql.UnitValue;                // 金额 
                il.Unit = ql.Unit;                          // 单位
                il.Quantity = ql.Quantity;                  // 数量   
                il.Discount = ql.Discount;                  // 折扣   
                il.No = ql.No;
                il.ProductId = ql.ProductId;
                il.Order = ql.Order;
                il.TaxChargeCode = ql.TaxChargeCode;
                // Serials is set on the invoice line only when the quotation line's list is
                // non-null. The property is read twice: once for the test and once for the copy.
                if (GrasslandDynamicHelper.GetProperty<List<string>>(ql.Dynamic, "Serials") != null) {
                    GrasslandDynamicHelper.SetProperty(il.Dynamic, "Serials", GrasslandDynamicHelper.GetProperty<List<string>>(ql.Dynamic, "Serials"));
                }
                invoice.InvoiceLines.Add(il);
            }
            return invoice;
        }
    }
}
