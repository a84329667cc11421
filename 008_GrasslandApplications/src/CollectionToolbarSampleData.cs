/*
 * Supplies fixed sample values for a collection toolbar: the item name "Project" and the edit
 * display mode.
 */
using System.Security.Cryptography;
using Grassland.Infrastructure;

namespace Grassland.Applications
{
    public class CollectionToolbarSampleData
    {
        public string ItemName
        {
            get
            {
                return "Project";
            }
        }
        public DisplayMode Mode { get { return DisplayMode.Edit; } }
    }
}
