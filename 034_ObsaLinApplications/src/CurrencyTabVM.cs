using Velvolor.Applications;
using Velvolor.Enterprise.Domain;
using Velvolor.Infrastructure;
using Velvolor.Text;
using Velvolor.Utility;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class CurrencyTabVM : VelvolorMenuVM<Currency>
    {
        private DelegateCommand updateRateCommand;
        public ICommand UpdateRateCommand
        {
            get { return updateRateCommand ?? (updateRateCommand = new DelegateCommand(UpdateRate)); }
        }

        /// <summary>
        /// Opens the rate update view for this tab's currency, passing its Id as the "id" query
        /// value.
        /// </summary>
        private void UpdateRate()
        {
            UriQuery query = new UriQuery();
            query.Add("id", Model.Id.ToString());
            NavigationService.RequestNavigateAction(typeof(UpdateRateV), query);
        }
    }
}
