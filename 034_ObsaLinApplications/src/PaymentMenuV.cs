/*
 * Declares a menu item deriving from MenuItemV, tagged through its SideBar attribute with the
 * Receipt domain type.
 */
using Grassland.Declarative;
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace ObsaLin.Applications
{
    [SideBar(Domain = typeof(Receipt))]
    public class PaymentMenuV : MenuItemV
    {
        /// <summary>
        /// Adds no setup of its own beyond the base constructor.
        /// </summary>
        public PaymentMenuV()
        {
        }
    }
}
