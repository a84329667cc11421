/*
 * Declares the list view for indirect material issue notes, adding nothing to ListV.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using Grassland.Applications;

namespace Grassland.MRP.Applications.IMIN
{
    public class IMINListV : ListV
    {
        public IMINListV()
        {
        }
    }
}
