/*
 * A header and its ordered actions, built by ActionVM once for each GroupName.
 */
using System.Collections.Generic;

namespace Grassland.Applications
{
    public class TabActionGroup
    {
        public string Header { get; set; }

        public List<TabAction> Actions { get; set; }
    }
}
