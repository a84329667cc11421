/*
 * Edits a document control's numbering formats and previews the IDs they would produce.
 * UpdateSample formats the next serial number and the current time into a sample document ID and a
 * revision-1 variant. The Preview command and the save path both run it, and each turns a
 * malformed format into an error message.
 */
using System;
using System.Windows.Input;
using Grassland.Foundation;
using Grassland.Infrastructure;
using GD=Grassland.Domain;
using Grassland.Applications;

namespace Grassland
{
    public class DocumentSettingEditViewModel : GrasslandEditVM<Domain.DocumentControl>
    {
        #region Constructor
        public DocumentSettingEditViewModel()
        {}
        #endregion

        #region Properties
        private string sampleDocumentID;
        public string SampleDocumentID
        {
            get { return this.sampleDocumentID; }
            set { this.sampleDocumentID = value; this.RaisePropertyChanged(() => this.SampleDocumentID); }
        }

        private string sampleDocumentID2;
        public string SampleDocumentID2
        {
            get { return this.sampleDocumentID2; }
            set { this.sampleDocumentID2 = value; this.RaisePropertyChanged(() => this.SampleDocumentID2); }
        }
        #endregion

        #region Methods
        public void UpdateSample()
        {
            // {0} is Serial + 1 and {1} is the current time; with the format "DOC-{0:D4}" and
            // Serial 41, the sample is "DOC-0042". A malformed format string throws
            // FormatException.
            SampleDocumentID = string.Format(Model.DocumentIdFormat, Model.Serial + 1, DateTime.Now);
            SampleDocumentID2 = SampleDocumentID + string.Format(Model.RevisionFormat, 1, DateTime.Now);
        }
        #endregion

        #region Commands
        private Grassland.Infrastructure.DelegateCommand previewCommand;
        public ICommand PreviewCommand
        {
            get { return this.previewCommand ?? (this.previewCommand = new Grassland.Infrastructure.DelegateCommand(this.Preview, this.CanPreview)); }
        }

        private void Preview()
        {
            try
            {
                UpdateSample();
            }
            catch (FormatException)
            {
                InteractionService.Error("The Format entered is incorrect.");
            }
        }

        private bool CanPreview()
        {
            return true;
        }
        #endregion

        protected override bool preSave(out bool isNew)
        {
            try
            {
                UpdateSample();
                return base.preSave(out isNew);
            }
            catch (FormatException)
            {
                InteractionService.Error("The Format entered is incorrect.");
                // Still called so that isNew is assigned, as an out parameter must be before
                // returning; its result is ignored and the save is refused.
                base.preSave(out isNew);
                return false;
            }
        }
    }
}
