/*
 * Defines a workflow activity that takes a Customer, a Product and an array of GrasslandSeed
 * values, passes a QuotationLine in and back out, and yields a list of log strings. Each property
 * just wraps its backing argument field so that a calling workflow can bind values or expressions
 * to it.
 */
using System.Activities;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;

namespace ObsaLin.Seeds
{
    public partial class CustomerProductQuotationLinesF : Activity
    {
        private InArgument<Customer> _Customer;
        private InArgument<Product> _Product;
        private InOutArgument<QuotationLine> _QuotationLine;
        private InArgument<Grassland.Seeds.GrasslandSeed[]> _Seeds;
        /// <summary>
        /// Out-only argument: nothing is read from the bound location, and the caller receives
        /// whatever list the activity assigns.
        /// </summary>
        private OutArgument<List<string>> _Logs;

        public CustomerProductQuotationLinesF()
        {
            // Loads the activity's body from the matching XAML markup.
            this.InitializeComponent();
        }

        public InArgument<Customer> Customer
        {
            get { return _Customer; }
            set { _Customer = value; }
        }
        
        public InArgument<Product> Product
        {
            get { return _Product; }
            set { _Product = value; }
        }

        public InOutArgument<QuotationLine> QuotationLine
        {
            get { return _QuotationLine; }
            set { _QuotationLine = value; }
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
