/*
 * List view for receipts; it adds nothing to ListV and its constructor is empty, so all layout and
 * behaviour come from the base class.
 */
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using Grassland.Declarative;

namespace ObsaLin.Applications
{
    public class ReceiptListV : ListV
    {
      
        
        public ReceiptListV()
        {

        }
    }
    
}
