/*
 * Declares the list view for materials, adding no members to the ListV base it derives from.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity;
using Grassland.Applications;
using Grassland.MRP.Common;

namespace Grassland.MRP.Applications
{
    public class MaterialListV : ListV
    {
        
    }
}
