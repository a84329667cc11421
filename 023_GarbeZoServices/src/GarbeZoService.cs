using Velvolor.Domain.Search;
using Velvolor.Foundation;
using Velvolor.Services;
using Velvolor.Services.Contract;
using Microsoft.Practices.Unity;
using GarbeZo.Common;
using Velvolor.Enterprise.Domain;

namespace GarbeZo.Services
{
    /// <summary>
    /// Base for ERP business services; every derived service reads and writes through the
    /// "GarbeZoData" container.
    /// </summary>
    public class GarbeZoService<T> : ServiceBase<T> where T : VelvolorEntity, new()
    {
        public GarbeZoService()
        {
            base.ContainerName = "GarbeZoData";
        }
    }
}
