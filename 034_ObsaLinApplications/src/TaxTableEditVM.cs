/*
 * Edits a TaxTable by keeping a TaxChargeSettingsVM in step with the model. On arrival it loads
 * the model's tax structure and settings into the settings view model and refreshes its summary
 * from sample invoice lines. Before saving it copies the edited settings and structure back onto
 * the model.
 */
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Declarative;
using Grassland.Domain;

namespace ObsaLin.Applications
{
    public class TaxTableEditVM : GrasslandEditVM<TaxTable>
    {
        [Dependency]
        public TaxChargeSettingsVM TaxChargeSettings { get; set; }

        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Skipped when there is no model, since the settings are read from Model.TaxStructure
            // and Model.Settings.
            if (navigationContext != null && Model != null)
            {
                TaxChargeSettings.RetrieveAndProcessCurrentTaxSettings(Model.TaxStructure, Model.Settings);
                TaxChargeSettings.Summary.UpdateSummary(TaxChargeSettings.SampleLines.Model.InvoiceLines.ToList());
            }
        }

        protected override bool preSave(out bool isNew)
        {
            // Called before the copy, so the values copied below come from the settings view model
            // after its update.
            TaxChargeSettings.UpdateSettings();
            Model.Settings = TaxChargeSettings.CurrentSettings;
            Model.TaxStructure = TaxChargeSettings.TaxStructure;
            var preSaveSuccessful = base.preSave(out isNew);

            // This check runs after base.preSave, so isNew is still assigned and the base checks
            // still run. An error here turns a successful base result into false.
            if (TaxChargeSettings.HasError)
            {
                InteractionService.Error($"There are error(s) in Tax Charge Settings. Please rectify before saving.", $"Tax Charge Error");
                return false;
            }

            return preSaveSuccessful;
        }
    }
}
