using Grassland.Foundation;
using Grassland.Services;
using Microsoft.Practices.Unity;
using GarbeZo.Common;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Services
{
    /// <summary>
    /// Base for ERP business services; every derived service reads and writes through the
    /// "GarbeZoData" container.
    /// </summary>
    public class GarbeZoService<T> : ServiceBase<T> where T : GrasslandEntity, new()
    {
        public GarbeZoService()
        {
            base.ContainerName = "GarbeZoData";
        }
    }
}
