/*
 * Edit view model for a purchase requisition. When navigated to, it hands the loaded model to a
 * separate lines view model, and it forwards window show and close actions from its own
 * ActionWindow to that lines view model. Form extensions in formExtensions receive the model when
 * it is created or retrieved, and again just before it is saved. HasExtension is true only when
 * that list has at least one entry.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace GarbeZo.Applications
{
    // Edit view model
    public class PurchaseRequisitionEditVM : GrasslandEditVM<PurchaseRequisition>
    {
        public Grassland.Enterprise.Applications.ActionWindowVM ActionWindow { get; set; }

        private PurchaseRequisitionLinesVM purchaseRequisitionLines;

        [Dependency]
        public PurchaseRequisitionLinesVM PurchaseRequisitionLines
        {
            get { return purchaseRequisitionLines; }
            // Unity fills [Dependency] properties after the constructor runs, so ActionWindow
            // already exists here. A null value would throw at the next line.
            set
            {
                purchaseRequisitionLines = value;
                purchaseRequisitionLines.ShowWindow = ActionWindow.ShowWindow;
                purchaseRequisitionLines.CloseWindow = ActionWindow.CloseWindow;
            }
        }
        private List<IFormExtension> formExtensions = new List<IFormExtension>();

        public PurchaseRequisitionEditVM(Grassland.Foundation.IConfigurationManager configurationManager)
        {
            ActionWindow = new Grassland.Enterprise.Applications.ActionWindowVM();
            // Names "Lines" as the related data for the base load, so the lines are part of the
            // model that PurchaseRequisitionLines receives.
            includes = new string[] { "Lines" };
        }

        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (navigationContext != null)
            {
                // The lines view model gets the same Model instance after base navigation sets it,
                // so edits to lines change this requisition.
                PurchaseRequisitionLines.Model = Model;
             
            }
        }

        public List<IFormExtension> FormExtensions
        {
            get
            {
                return formExtensions;
            }
        }

        public bool HasExtension
        {
            get
            {
                return this.formExtensions != null && this.formExtensions.Any();
            }
        }
     
        protected override PurchaseRequisition saving(PurchaseRequisition model)
        {
            // Extensions run before the base save, so the changes they make to the model are
            // included in what gets saved.
            formExtensions.ForEach(x => x.SavingModel(model));
            return base.saving(model);
        }

        protected override void modelCreated(UriQuery query)
        {
            // Both new and retrieved models go to the extensions, so they see the current model in
            // either case.
            formExtensions.ForEach(x => x.SetModel(Model));
        }

        protected override void modelRetrieved(UriQuery query)
        {
            formExtensions.ForEach(x => x.SetModel(Model));
        }
    }
}
