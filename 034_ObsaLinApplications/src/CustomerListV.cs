/*
 * Declares a customer list view whose behaviour comes entirely from ListV, adding nothing beyond
 * an empty constructor.
 */
using Grassland.Applications;
using Grassland.Infrastructure;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace ObsaLin.Applications
{
    public class CustomerListV : ListV
    {
        public CustomerListV()
        {
        }
    }
}
