/*
 * Saves a goods received note and, when purchase requisition integration is enabled in
 * configuration, reports the receipt for each linked requisition with a nonzero integration id.
 * After the base save, the note is reloaded in a fresh EnterpriseContext so its line, order line,
 * requisition line and requisition chain can be walked.
 */
using System.Linq;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System.Linq.Expressions;
using Grassland.Enterprise.Domain;

namespace GarbeZo.Services
{
    public class GoodsReceivedNoteService : GarbeZoService<GoodsReceivedNote>
    {


        [Dependency]
        public PurchaseOrderService PurchaseOrders { get; set; }

        [Dependency]
        public IServiceBase<Vendor> Vendors { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// 储存至数据库
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public override GoodsReceivedNote Submit(GoodsReceivedNote model)
        {
            // Saving first lets the reload below find the note by model.Id.
            var qr = base.Submit(model);
          
            if (ConfigurationManager.Set<ObsaLin.Common.CRMConfiguration>().Get(x => x.SystemIntegration.PurchaseRequisitionIntegration))
            {
                using (var context = new EnterpriseContext())
                {
                    // Both settings let the navigation properties walked below load when accessed.
                    context.Configuration.LazyLoadingEnabled = true;
                    context.Configuration.ProxyCreationEnabled = true;
                    var note = context.GoodsReceivedNotes.Find(model.Id);
                    // Lines with zero or negative quantity are skipped, and a requisition reached
                    // through several lines is submitted once per line.
                    foreach (var item in note.GoodsReceivedNoteLines.Where(x => x.Quantity > 0))
                    {
                        if (item.PurchaseOrderLine != null && item.PurchaseOrderLine.PurchaseRequisitionLine != null && item.PurchaseOrderLine.PurchaseRequisitionLine.PurchaseRequisition != null)
                        {
                            var requisition = item.PurchaseOrderLine.PurchaseRequisitionLine.PurchaseRequisition;

                            // A zero IntegrationId means no integration call is made.
                            if (requisition.Dynamic.GetProperty<int>("IntegrationId") != 0)
                            {
                                var integrationService = Container.Resolve<PurchaseRequisitionIntegrationService>();
                                integrationService.SubmitGoodsReceived(requisition, model);

                            }
                        }
                    }

                }
            }

            // The base save's result is returned, not the reloaded note.
            return qr;
        }
    }
}
