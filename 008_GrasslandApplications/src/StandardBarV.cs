/*
 * A user control whose only content is a new StandardMenuV.
 */
namespace Grassland.Applications
{
    public class StandardBarV:System.Windows.Controls.UserControl
    {
        public StandardBarV()
        {
            this.AddChild(new StandardMenuV());
        }

        
    }
}
