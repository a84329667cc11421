/*
 * Declares a workflow activity without arguments, whose body InitializeComponent loads from XAML.
 */
using System.Activities;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Seeds
{
    public partial class InvoiceF : Activity
    {
        public InvoiceF()
        {
            this.InitializeComponent();
        }
    }
}
