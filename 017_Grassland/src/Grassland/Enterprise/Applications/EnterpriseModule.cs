/*
 * Prism module for the enterprise applications whose Initialize registers nothing.
 */
using Microsoft.Practices.Prism.Modularity;

namespace Grassland.Enterprise.Applications
{
    public class EnterpriseModule : IModule
    {
        public void Initialize()
        {
        }

    }
}
