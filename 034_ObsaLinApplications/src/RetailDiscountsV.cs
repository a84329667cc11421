/*
 * Declares the list view for retail discounts, adding nothing to ListV.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Applications;

namespace ObsaLin.Applications
{
    public class RetailDiscountsV : ListV
    {
        public RetailDiscountsV()
        {
        }
    }
}
