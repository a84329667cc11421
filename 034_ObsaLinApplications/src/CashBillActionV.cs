/*
 * Declares an empty view type marked as a ribbon contextual group with the labels "Cash Bill" and
 * "Gold"; the cash bill list hands it to its base as the action view.
 */
namespace ObsaLin.Applications {
    using Grassland.Declarative;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;

    using Grassland.Infrastructure;
    using Grassland.Foundation;
    using Grassland.Applications;
    using Grassland.Domain;


    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Common;

    using ObsaLin.Common;


    [RibbonContextual("Cash Bill", "Gold")]
    public class CashBillActionV : ActionV {
        public CashBillActionV() {
        }
    }
}
