using Grassland.Foundation;
using Grassland.Services;

namespace ObsaLin.Services
{
    /// <summary>
    /// Every CRM entity service built on this class uses the "ObsaLinData" container.
    /// </summary>
    public class ObsaLinService<T> : ServiceBase<T> where T : GrasslandEntity, new()
    {
        public ObsaLinService()
        {
            base.ContainerName = "ObsaLinData";
        }
    }
}
