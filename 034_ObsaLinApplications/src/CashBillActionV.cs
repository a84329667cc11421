namespace ObsaLin.Applications {
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;

    using Grassland.Infrastructure;
    using Grassland.Foundation;
    using Grassland.Applications;
    using Grassland.Domain;

    using Grassland.Services.CRM;

    using Grassland.Enterprise.Domain;
    using Grassland.Enterprise.Common;

    using ObsaLin.Common;

    using enums = Grassland.Foundation.Enums;

    /// <summary>
    /// Shows the ribbon tab labelled "Cash Bill" in gold for this action view.
    /// </summary>
    [RibbonContextual("Cash Bill", "Gold")]
    public class CashBillActionV : ActionV {
        /// <summary>
        /// All ribbon behaviour comes from the base action view; there is nothing to set up here.
        /// </summary>
        public CashBillActionV() {
        }
    }
}
