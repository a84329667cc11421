/*
 * Keeps the receipt being edited and, beside its ReceiptLines, an observable list of PaymentLineVM
 * wrappers that the methods keep in step, adding and removing on both sides. Setting Model
 * rebuilds the wrappers in line Order, marks each as paid and recomputes totals through SummaryVM.
 * Lines are filled from a chosen DocumentListItem, refreshed from the service or removed, and
 * Query fills ItemList with candidate documents; Query and LinkItem rely on the injected
 * DocumentListItems service.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
    /// <summary>
    /// The lines of the receipt being edited: each line pays one open invoice or credit note of the
    /// customer; the totals follow the lines' payments.
    /// </summary>
    public class PaymentLinesVM : NotificationObject
    {
        /// <summary>
        /// Null until Model is set; AddLine and Remove dereference it, so they need a receipt
        /// first, while UpdateTotal checks for null.
        /// </summary>
        private Receipt model;
        private IEnumerable itemList;

        public PaymentLinesVM(SummaryVM summary)
        {
            this.Summary = summary;
            this.PaymentLines = new ObservableCollection<PaymentLineVM>();
        }

        [Dependency]
        public IServiceBase<DocumentListItem> DocumentListItems { get; set; }

        public SummaryVM Summary { get; private set; }

        public ObservableCollection<PaymentLineVM> PaymentLines { get; private set; }

        public PaymentLineVM SelectedLine { get; set; }

        public Receipt Model
        {
            get { return this.model; }
            set
            {
                this.model = value;
                // Wrappers are rebuilt in Order, and every existing line starts with Pay true.
                this.PaymentLines = new ObservableCollection<PaymentLineVM>(value.ReceiptLines.OrderBy(x => x.Order).Select(x => new PaymentLineVM(x) { Pay = true }));
                this.RaisePropertyChanged(() => this.Model);
                this.RaisePropertyChanged(() => this.PaymentLines);
                this.UpdateTotal();
            }
        }

        public PaymentLineVM AddLine(ReceiptLine line)
        {
            // A receipt with 3 lines gives the new line No 4 and Order 4.
            line.No = this.Model.ReceiptLines.Count + 1;
            line.Order = line.No;
            this.Model.ReceiptLines.Add(line);
            // The new wrapper keeps Pay false and totals are not refreshed here;
            // EnterLineInformation later sets Pay and calls UpdateTotal.
            var lineVM = new PaymentLineVM(line);
            this.PaymentLines.Add(lineVM);
            return lineVM;
        }

        public void Remove(PaymentLineVM line)
        {
            this.Model.ReceiptLines.Remove(line.Model);
            this.PaymentLines.Remove(line);
            this.UpdateTotal();
        }

        /// <summary>
        /// Points the line at the document: its number, what is still due on it, and a payment of
        /// the whole balance.
        /// </summary>
        public void EnterLineInformation(PaymentLineVM line, DocumentListItem item)
        {
            line.Document = item.DocumentId;
            line.DocumentId = item.Id;
            line.DocumentType = item.DocumentType;
            line.Model.Description = item.DocumentId;
            // Exactly one of InvoiceId and CreditNoteId is set, which the PaymentLineVM
            // constructor reads back to rebuild DocumentId and DocumentType.
            line.Model.InvoiceId = item.DocumentType == "CreditNote" ? (int?)null : item.Id;
            line.Model.CreditNoteId = item.DocumentType == "CreditNote" ? item.Id : (int?)null;
            line.Model.Due = item.Balance;
            line.Model.Balance = item.Balance;
            line.Model.PaymentValue = item.Balance;
            line.Pay = true;
            this.UpdateTotal();
        }

        /// <summary>
        /// Reads the line's document again and takes its current balance.
        /// </summary>
        public void LinkItem(PaymentLineVM line)
        {
            // The search by number can return several documents, so the first with the same number
            // and type is taken.
            var item = this.DocumentListItems.GetCollection(new UriQuery { { "query", line.Document } }.ToString())
                .FirstOrDefault(x => x.DocumentId == line.Document && x.DocumentType == line.DocumentType);
            if (item != null)
            {
                line.Model.Due = item.Balance;
                // Due 100 and PaymentValue 40 give Balance 60; a missing payment counts as 0.
                line.Model.Balance = item.Balance - line.Model.PaymentValue.GetValueOrDefault();
            }
        }

        public void UpdateTotal()
        {
            // Without a receipt or a currency nothing is recalculated.
            if (this.Model != null && this.Summary.Currency != null)
                this.Summary.UpdateSummary(this.PaymentLines);
        }

        public IEnumerable ItemList
        {
            get { return this.itemList; }
            set
            {
                this.itemList = value;
                this.RaisePropertyChanged(() => this.ItemList);
            }
        }

        /// <summary>
        /// The open documents of the receipt's customer whose number contains the text.
        /// </summary>
        public void Query(string text)
        {
            var query = new UriQuery { { "query", text } };
            // The customer filter is added only when the receipt has a customer; otherwise any
            // customer's documents match.
            if (this.Model != null && this.Model.CustomerId.HasValue)
                query.Add("customerId", this.Model.CustomerId.ToString());
            // The results are read into a list once, so ItemList keeps them until the next Query.
            this.ItemList = this.DocumentListItems.GetCollection(query.ToString()).ToList();
        }
    }

    /// <summary>
    /// One receipt line: the document it pays (its number, id and type), whether it is paid in
    /// this receipt (Pay) and whether the payment settles it (Paid).
    /// </summary>
    public class PaymentLineVM : NotificationObject, ITaxable
    {
        public PaymentLineVM(ReceiptLine line)
        {
            this.Model = line;
            this.Document = line.Description;
            // A line with neither id has a null DocumentId and is still typed as "Invoice".
            this.DocumentId = line.InvoiceId ?? line.CreditNoteId;
            this.DocumentType = line.CreditNoteId.HasValue ? "CreditNote" : "Invoice";
        }

        public ReceiptLine Model { get; private set; }

        public string Document { get; set; }

        public int? DocumentId { get; set; }

        public string DocumentType { get; set; }

        public bool Pay { get; set; }

        double? ITaxable.Quantity
        {
            // For the tax summary each line counts as one unit whose total is its payment, with no
            // tax code.
            get { return 1; }
        }

        decimal? ITaxable.Total
        {
            get { return this.Model.PaymentValue; }
        }

        string ITaxable.TaxChargeCode
        {
            get { return null; }
        }

        public bool Paid
        {
            // Due 100 with payment 100 gives true; a zero or missing payment gives false even with
            // Due 0, and a null Due makes the comparison false.
            get { return this.Model.PaymentValue.GetValueOrDefault() != 0 && this.Model.PaymentValue >= this.Model.Due; }
        }
    }
}
