using Grassland.Business.FNB.Applications;
using Grassland.Business.FNB.Domains;
using Grassland.Business.FNB.Services;
using Grassland.Foundation;
using Grassland.Services;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using ObsaLin.Applications.Retail;

namespace Grassland.Business.FNB
{
    /// <summary>
    /// Joins the FNB part to the shell: its data ("FNBData"), the services of layouts and tables,
    /// the FNB side bar, and the live table map the register shows (one map, so one state, for the
    /// whole program).
    /// </summary>
    public class FNBModule : IModule
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IRegionManager RegionManager { get; set; }

        public void Initialize()
        {
            Container.RegisterType<IGrasslandDataContext, FNBContext>("FNBData")
                .RegisterType<IServiceBase<Layout>, LayoutService>()
                .RegisterType<IServiceBase<OrderPoint>, ServiceBase<OrderPoint>>()
                .RegisterType<OrderPointsLayoutVM>(new ContainerControlledLifetimeManager())
                .RegisterType<IOrderPointLayout, OrderPointsLayoutV>();

            RegionManager.RegisterViewWithRegion("OutlookMenuRegion", typeof(FNBBarV));
        }
    }
}
