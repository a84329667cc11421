/*
 * Expense list view that adds nothing to ListV, so its layout and behavior come entirely from the
 * base class.
 */
using System.Windows;
using System.Windows.Controls;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Grassland.Applications;
using Grassland.Foundation;
using GarbeZo.Common;
using ObsaLin.Common;

namespace GarbeZo.Applications
{
    public class ExpenseListV : ListV
    {
        public ExpenseListV()
        {
        }
    }
}
