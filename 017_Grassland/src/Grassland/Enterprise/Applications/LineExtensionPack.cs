/*
 * Pairs a UI element with its ILineExtension view model as one unit.
 */
using System.Windows;
using Grassland.Applications;

namespace Grassland.Enterprise.Applications
{
    public class LineExtensionPack
    {
        public FrameworkElement View { get; set; }
        public ILineExtension ViewModel { get; set; }
    }
}
