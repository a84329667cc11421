using Grassland.Applications;
using Grassland.Dynamics.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Grassland.Enterprise.Applications
{
    public class BranchEditV : WorkV
    {
        public BranchEditV()
        {
            // Marks this view's auto fields with the Edit generation type.
            AutoField.SetFieldType(this, GenerationType.Edit);
        }
    }
}
