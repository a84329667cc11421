using System.Windows.Controls;
using Velvolor.Applications;

namespace GarbeZo.Applications
{
    public class ExpenseWorkV : WorkV
    {
        public ExpenseWorkV()
        {
            // Fields are generated as a create form instead of being declared in markup.
            Dynamics.Controls.AutoField.SetFieldType(this, Dynamics.Controls.GenerationType.CreateForm);
        }
    }
}
