/*
 * Edits a quotation through the base edit view model and keeps a lines view model in step with it.
 * Every navigation links the lines to the current Model and recomputes the totals. Saving copies
 * the lines' summary onto the quotation before the base saves it.
 */
using System;
using System.Linq;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Regions;

namespace ObsaLin.Applications
{
    /// <summary>
    /// Creates and edits a quotation and its lines; opened with "copy", the quotation is saved as a
    /// new one dated today.
    /// </summary>
    public class QuotationEditVM : GrasslandEditVM<Quotation>
    {
        public QuotationEditVM(QuotationLinesVM quotationLines)
        {
            this.includes = new[] { "QuotationLines" };
            this.QuotationLines = quotationLines;
        }

        public QuotationLinesVM QuotationLines { get; private set; }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Declining to be the target makes navigation build a fresh view for a copy, instead
            // of reusing one that shows the source quotation.
            if (navigationContext != null && !string.IsNullOrEmpty(navigationContext.Parameters["copy"]))
                return false;
            return base.IsNavigationTarget(navigationContext);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext == null)
                return;
            if (!string.IsNullOrEmpty(navigationContext.Parameters["copy"]))
            {
                // The loaded quotation becomes a new record: it is marked added, and its id,
                // numbering, document id and creator are cleared so they are assigned anew.
                this.Model.EntityHandler.MarkAsAdded();
                this.Model.Id = 0;
                this.Model.Document.Serial = 0;
                this.Model.Document.Revision = 0;
                this.Model.Document.DocumentId = null;
                this.Model.Audit.CreatedBy = null;
                this.Model.Document.Date = DateTime.Today;
                this.Model.Status = QuotationStatus.Draft;
                // The lines are also reset and marked added so they are inserted with the copy;
                // ToList gives a List, which has ForEach.
                this.Model.QuotationLines.ToList().ForEach(x =>
                {
                    x.Id = 0;
                    x.EntityHandler.MarkAsAdded();
                });
            }
            this.QuotationLines.Model = this.Model;
            this.QuotationLines.UpdateTotal();
        }

        protected override Quotation saving(Quotation model)
        {
            model.Summary = this.QuotationLines.Summary.Items;
            return base.saving(model);
        }
    }
}
