using System.Activities;
using ObsaLin.Seeds;

namespace ObsaLin.Applications
{
    /// <summary>
    /// The body of InvoicesF, built in code as 037's CRM workflows (its XAML is not in the code): Logs
    /// starts as a new list, then each seed runs ReplaceA and then ModifyA on Invoice.
    /// </summary>
    public partial class InvoicesF : Activity
    {
        private void InitializeComponent()
        {
            this.Implementation = () => CRMSeedBody.Create("Invoice", c => this.Seeds.Get(c));
        }
    }
}
