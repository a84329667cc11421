/*
 * A user control whose content is a newly created StandardMenuV.
 */
using System.Windows.Controls;

namespace Grassland.Applications
{
    public class MenuItemV : UserControl
    {
        public MenuItemV()
        {
            this.AddChild(new StandardMenuV());
        }
    }
}
