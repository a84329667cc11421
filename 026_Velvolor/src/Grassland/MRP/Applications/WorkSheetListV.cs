/*
 * Work sheet list view; adds nothing to ListV.
 */
using Grassland.Applications;
using System.Windows.Controls;

namespace Grassland.MRP.Applications
{
    public class WorkSheetListV : ListV
    {
        public WorkSheetListV()
        {
        }
    }
}
