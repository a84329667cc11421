/*
 * Backs the currency ribbon tab, whose Model is the currency the menu was requested for.
 * UpdateRateCommand is created once, on first access, and navigates to UpdateRateV with that
 * currency's id in the query.
 */
using Grassland.Enterprise.Applications;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class CurrencyTabVM : GrasslandMenuVM<Currency>
    {
        private DelegateCommand updateRateCommand;
        public ICommand UpdateRateCommand
        {
            get { return updateRateCommand ?? (updateRateCommand = new DelegateCommand(UpdateRate)); }
        }

        private void UpdateRate()
        {
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(UpdateRateV), query);
        }
    }
}
