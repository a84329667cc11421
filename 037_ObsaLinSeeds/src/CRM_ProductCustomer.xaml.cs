/*
 * Defines a workflow activity that takes a Product and an array of GrasslandSeed values, passes a
 * Customer in and back out, and yields a list of log strings. Each property just wraps its backing
 * argument field so that a calling workflow can bind values or expressions to it.
 */
using System.Activities;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Seeds
{
    public partial class ProductCustomer : Activity
    {
        private InArgument<Product> _Product;
        /// <summary>
        /// In-out argument: the Customer is read when the activity starts and written back when it
        /// completes.
        /// </summary>
        private InOutArgument<Customer> _Customer;
        private InArgument<Grassland.Seeds.GrasslandSeed[]> _Seeds;
        private OutArgument<List<string>> _Logs;

        public ProductCustomer()
        {
            this.InitializeComponent();
        }

        public InArgument<Product> Product
        {
            get { return _Product; }
            set { _Product = value; }
        }

        public InOutArgument<Customer> Customer
        {
            get { return _Customer; }
            set { _Customer = value; }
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
