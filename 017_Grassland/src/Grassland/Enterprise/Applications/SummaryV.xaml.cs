/*
 * Shows a summary of charges and currency in one of two modes: when IsReadOnly is set, the rate
 * editor and user inputs are hidden; otherwise the rate display is hidden. SummaryVSample supplies
 * fixed values with the same shape the view binds to. Each of its getters builds new objects on
 * every read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Grassland.Enterprise.Domain.DTO;
using System.Collections.Generic;
using Grassland.Enterprise.Domain;

namespace Grassland.Enterprise.Applications
{
    public partial class SummaryV : UserControl
    {
        /// <summary>
        /// Read only in the Loaded handler, so it must be set before the control loads; changing it
        /// later does not switch the visible parts.
        /// </summary>
        public bool IsReadOnly { get; set; }

        public SummaryV()
        {
            InitializeComponent();

            // The work is deferred to Loaded because properties set in XAML are assigned after the
            // constructor runs, so IsReadOnly is not known yet here.
            this.Loaded += SummaryV_Loaded;
        }

        void SummaryV_Loaded(object sender, RoutedEventArgs e)
        {
            // Nothing is made visible again in either branch, so a control that loads a second
            // time after IsReadOnly changes can end up with both the edit and display parts
            // collapsed.
            if (IsReadOnly)
            {
                this.rateEdit.Visibility = Visibility.Collapsed;
                this.itemUserInputs.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.rateDisplay.Visibility = Visibility.Collapsed;
            }
        }
    }

    public class SummaryVSample
    {

        /// <summary>
        /// The rate, symbol and total are fixed literals; the total is not computed from the items
        /// below.
        /// </summary>
        public GrasslandCurrency Currency {
            get
            {
                return new GrasslandCurrency()
                {
                    Rate=0.4m,
                    Symbol="SGD",
                    Total=245.34m
                };
            }
        }
        public string CurrencySymbol
        {
            get
            {
                return "SGD";
            }
        }
        /// <summary>
        /// Five rows, with only the last marked FinalAmount. TotalText is a fixed string and is not
        /// derived from Total; for example, Total 18 is shown as "SGD 12.00".
        /// </summary>
        public List<TaxChargeItem> Items 
        {
            get
            {
                return new List<TaxChargeItem>() 
                {
                    new TaxChargeItem()
                    {
                        Name="Subtotal",
                        Total=18,
                        TotalText="SGD 12.00"
                    },
                    new TaxChargeItem()
                    {
                        Name="Discount",
                        Total=18,
                        TotalText="SGD 12.00"
                    
                    },
                    new TaxChargeItem()
                    {
                        Name="Service Charge",
                        Total=18,
                        TotalText="SGD 12.00"
                    
                    },
                    new TaxChargeItem()
                    {
                        Name="Tax",
                        Total=18,
                        TotalText="SGD 12.00"
                    
                    },
                    new TaxChargeItem()
                    {
                        Name="Total Long Long Text here",
                        Total=18,
                        FinalAmount=true,
                        TotalText="SGD 12.00"
                    
                    }
                };
            }
        }

        /// <summary>
        /// Two rows, rate and total; as above, the text does not match the numeric Total.
        /// </summary>
        public List<TaxChargeItem> ForeignCurrencyItems 
        {
            get
            {
                return new List<TaxChargeItem>() 
                {
                    new TaxChargeItem()
                    {
                        Name="Rate",
                        Total=2.56m,
                        TotalText="2.54"
                    },
                    new TaxChargeItem()
                    {
                        Name="Total",
                        Total=35.4m,
                        TotalText="2.54"
                    
                    }
                };
            }
        }
        /// <summary>
        /// Two inputs that set only Description and leave every other property at its default.
        /// </summary>
        public List<SummaryInputVM> UserInputs
        {
            get
            {
                return new List<SummaryInputVM>()
                {
                    new SummaryInputVM()
                    {
                        Description="Discount"
                        
                    },
                    new SummaryInputVM()
                    {
                        Description="Delivery"
                    }
                };
            }
        }
    }
}
