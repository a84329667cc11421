using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Microsoft.Practices.Prism;
using System.Linq;

namespace GarbeZo.Applications
{
    /// <summary>
    /// Edit screen for a goods received note. Opened with "purchaseorderid" (Goods Receive on a
    /// purchase order), the new note is prepared from that order's outstanding lines.
    /// </summary>
    public class GoodsReceivedNoteEditVM : GrasslandEditVM<GoodsReceivedNote>
    {
        [Dependency]
        public GoodsReceivedNoteLinesVM GoodsReceivedNoteLines { get; set; }

        [Dependency]
        public IServiceBase<GoodsReceivedNotePreparationDTO> Preparations { get; set; }

        public GoodsReceivedNoteEditVM()
        {
            includes = new string[] { "GoodsReceivedNoteLines" };
        }

        protected override void modelCreated(UriQuery query)
        {
            var purchaseOrderId = query["purchaseorderid"];
            if (!string.IsNullOrEmpty(purchaseOrderId))
            {
                Model = Preparations.Submit(new GoodsReceivedNotePreparationDTO { PurchaseOrderId = int.Parse(purchaseOrderId) }).GoodsReceivedNote;
            }
        }

        protected override void onModelChanged(GoodsReceivedNote model)
        {
            if (model != null)
                GoodsReceivedNoteLines.Model = model;
        }

        /// <summary>
        /// A serial-tracked line still missing serials blocks the save.
        /// </summary>
        protected override bool validate()
        {
            if (GoodsReceivedNoteLines.GoodsReceivedNoteLines != null
                && GoodsReceivedNoteLines.GoodsReceivedNoteLines.Any(x => x.SerialTracking && x.SerialRequired))
            {
                return false;
            }
            return base.validate();
        }
    }
}
