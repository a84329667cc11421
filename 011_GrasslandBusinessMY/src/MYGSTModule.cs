/*
 * Prism module whose Initialize adds the Malaysia menu bar to the outlook menu region and
 * registers the GST filing model service in Unity. Unity fills the properties marked Dependency
 * before Initialize runs.
 */
using Grassland.Applications;
using Grassland.Business.MY.GST;
using Grassland.Business.MY.GST.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Grassland.Business.MY
{
    public class MYGSTModule : IModule
    {
        [Dependency]
        public IRegionManager RegionManager { get; set; }

        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IServiceBase<TaxTable> TaxTables { get; set; }  

        public void Initialize()
        {
            // Only the view type is given here, so the region manager resolves and adds the view
            // when the region is set up.
            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(MalaysiaBarV));

            // The GST return's data (GSTFillingGenerator); this assembly sits in the shell's
            // Modules folder, where the service registry does not look.
            Container.RegisterType<IServiceBase<GSTFillingModel>, GSTFillingModelService>();
        }
    }
}
