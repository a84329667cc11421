namespace ObsaLin.Applications {
    using Velvolor.Applications;
    using Velvolor.Enterprise.Domain;
    using Velvolor.Infrastructure;

    using Microsoft.Practices.Prism.UriQueries.Extensions;
    using ObsaLin.Common.DocumentGeneration;
    using Velvolor.Enterprise.Domain.DTO;
    using Velvolor.Foundation;

    /// <summary>
    /// Registers this menu in the side bar for the cash bill domain.
    /// </summary>
    [SideBar( Domain = typeof( CashBill ) )]
    public class CashBillMenuV : MenuItemV {
        public CashBillMenuV() {
        }
    }

}
