/*
 * FilterItems builds a new list on every read, holding two anonymous entries that each pair a Name
 * with a Path.
 */
using System.Collections.Generic;
using Grassland.Dynamics.Controls;

namespace Grassland.Applications
{
    public class ListTopBarVSample
    {
        public List<object> FilterItems => new List<object>
        {
            new
            {
                Name = "Name",
                Path = "Text"
            },
            new
            {
                Name = "Name",
                Path = "Text"
            }
        };
    }
}
