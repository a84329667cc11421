/*
 * Hosts the Grassland center as a WCF service; every behaviour comes from GrasslandCenter and the
 * IGrasslandStandardCenter contract.
 */
using Grassland.Host;
using System.ServiceModel;
using Grassland.Proxy;
using Microsoft.Practices.Unity;
using Microsoft.Practices.ServiceLocation;
using Grassland;

namespace FileOrganizer
{
    [ServiceBehavior()]
    public class GrasslandStandardService : Grassland.Host.GrasslandCenter, IGrasslandStandardCenter
    {


    }
}
