/*
 * Work view for expenses that sets AutoField's field type on itself to Edit when constructed.
 */
using System.Windows.Controls;
using Grassland.Applications;

namespace GarbeZo.Applications
{
    public class ExpenseWorkV : WorkV
    {
        public ExpenseWorkV()
        {
            Grassland.Dynamics.Controls.AutoField.SetFieldType(this, Grassland.Dynamics.Controls.GenerationType.Edit);
        }
    }
}
