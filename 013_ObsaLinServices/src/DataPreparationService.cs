/*
 * Exposes TriggerSetup, which does no work and always reports success by returning true.
 */
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Grassland.Services;
using ObsaLin.Common;
using ObsaLin.Services;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Services
{
    public class DataPreparationService
    {
        public bool TriggerSetup()
        {

            return true;
        }
    }
}
