/*
 * Fetches the list of online resources for a given product name, version and context.
 */
using Grassland.Foundation.OnlineResourceServices;
using System.Collections.Generic;

namespace Grassland.Foundation
{
    public interface IGrasslandOnlineResoucesService
    {
        List<OnlineResource> RetrieveOnlineResources(string productName, string version, string context);
    }
}
