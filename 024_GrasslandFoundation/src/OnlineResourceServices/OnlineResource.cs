/*
 * Serializable description of an online resource: its name, link and description.
 */
using System;

namespace Grassland.Foundation.OnlineResourceServices
{
    [Serializable]
    public class OnlineResource
    {
        public string Name { get; set; }
        public string Link { get; set; }
        public string Description { get; set; }
    }
}
