/*
 * Declares a side-bar menu entry linked to the CashBill domain through its attribute; it adds no
 * behaviour beyond its base menu item.
 */
namespace ObsaLin.Applications {
    using Grassland.Declarative;
    using Grassland.Applications;
    using Grassland.Enterprise.Domain;
    using Grassland.Infrastructure;

    using ObsaLin.Common.DocumentGeneration;
    using Grassland.Enterprise.Domain.DTO;
    using Grassland.Foundation;

    [SideBar( Domain = typeof( CashBill ) )]
    public class CashBillMenuV : MenuItemV {
        public CashBillMenuV() {
        }
    }

}
