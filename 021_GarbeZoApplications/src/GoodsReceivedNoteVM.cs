/*
 * Detail view model for a goods received note that reads three configuration flags and collects
 * the form extensions registered for its type. Each time the model is retrieved, every extension
 * receives the note through SetModel.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Declarative;
using GarbeZo.Common;
using Microsoft.Practices.Prism;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using Grassland.Applications;
using System.Windows;

namespace GarbeZo.Applications
{
    public class GoodsReceivedNoteVM : GrasslandDetailVM<GoodsReceivedNote>
    {
        public bool MultiLocation
        {
            get;
            set;
        }

        public bool SerialInDescription { get; set; }
        public bool QualityControlNumber { get; set; }

        public GoodsReceivedNoteVM(IConfigurationManager configurationManager, ExtensionRegistry eFR)
        {
            // Starts as an empty list because FormExtensions is passed to RetrieveExtensions below
            // and would otherwise be null; the returned list then replaces it.
            this.formExtensions = new List<IFormExtension>();
            this.MultiLocation = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Inventory.MultipleLocation);
            // The base class's includes names only the GoodsReceivedNoteLines collection.
            this.includes = new string[] { "GoodsReceivedNoteLines" };
            this.SerialInDescription = configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.RecordSerialInDescription);
            this.QualityControlNumber = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.GoodsReceiving.EnableQualityControlNumber);
            this.formExtensions = eFR.RetrieveExtensions(GetType(), this.FormExtensions);
        }

        private List<IFormExtension> formExtensions;

        public List<IFormExtension> FormExtensions
        {
            get { return formExtensions; }
        }

        public bool HasExtension
        {
            get
            {
                // False both when no list was returned and when the list is empty.
                return formExtensions != null && formExtensions.Any();
            }
        }

        protected override void modelRetrieved(UriQuery query)
        {
            this.formExtensions.ForEach(x => { x.SetModel<GoodsReceivedNote>(this.Model); });
        }
    }
}
