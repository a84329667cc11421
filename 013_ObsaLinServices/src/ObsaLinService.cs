using Velvolor.Foundation;
using Velvolor.Services;

namespace ObsaLin.Services
{
    /// <summary>
    /// Every CRM entity service built on this class uses the "ObsaLinData" container.
    /// </summary>
    public class ObsaLinService<T> : ServiceBase<T> where T : VelvolorEntity, new()
    {
        public ObsaLinService()
        {
            base.ContainerName = "ObsaLinData";
        }
    }
}
