/*
 * Defines a workflow activity that takes a Customer and an array of GrasslandSeed values, passes
 * an Invoice in and back out, and yields a list of log strings. Each property just wraps its
 * backing argument field so that a calling workflow can bind values or expressions to it.
 */
using System.Activities;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Seeds
{
    public partial class CustomerInvoicesF : Activity
    {
        private InArgument<Customer> _Customer;
        private InOutArgument<Invoice> _Invoice;
        private InArgument<Grassland.Seeds.GrasslandSeed[]> _Seeds;
        private OutArgument<List<string>> _Logs;

        public CustomerInvoicesF()
        {
            // Loads the activity's body from the matching XAML markup.
            this.InitializeComponent();
        }

        public InArgument<Customer> Customer
        {
            get { return _Customer; }
            set { _Customer = value; }
        }

        public InOutArgument<Invoice> Invoice
        {
            get { return _Invoice; }
            set { _Invoice = value; }
        }

        public InArgument<Grassland.Seeds.GrasslandSeed[]> Seeds
        {
            get { return _Seeds; }
            set { _Seeds = value; }
        }

        public OutArgument<List<string>> Logs
        {
            get { return _Logs; }
            set { _Logs = value; }
        }
    }
}
