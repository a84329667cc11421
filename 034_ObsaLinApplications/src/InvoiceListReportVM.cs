/*
 * The view model for the invoice list report dialog. Its accept command copies the chosen date
 * range into an interaction document and raises it through the injected interaction service.
 */
using Grassland.Applications;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class InvoiceListReportVM : NotificationObject
    {
        private DelegateCommand acceptCommand;

        /// <summary>
        /// Unity sets this property through [Dependency]. Accept dereferences it, so it must be set
        /// before the command runs.
        /// </summary>
        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        public InvoiceListReportVM()
        {
            DateTimeFilter = new DateTimeFilterVM();
        }

        public String ViewName => "Invoice List Report";

        public DateTimeFilterVM DateTimeFilter { get; set; }

        public Boolean IsBusy => false;

        /// <summary>
        /// The command is created on first access and then reused.
        /// </summary>
        public ICommand AcceptCommand => acceptCommand ?? (acceptCommand = new DelegateCommand(Accept, CanAccept));

        private void Accept()
        {
            // Start, end and the display text of the range all come from the same DateTimeFilter.
            InteractionDocument document = new InteractionDocument();
            document.Parameters.Data.Start = DateTimeFilter.FromDate;
            document.Parameters.Data.End = DateTimeFilter.ToDate;
            document.Parameters.Data.DateRange = DateTimeFilter.TextDisplay;
            document.Parameters.DocumentName = "Invoice List Report";
            document.Parameters.DocumentType = "InvoiceListReport";
            InteractionService.Raise(document);
        }

        /// <summary>
        /// The command is always enabled.
        /// </summary>
        private bool CanAccept()
        {
            return true;
        }

    }
}
