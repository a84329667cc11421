/*
 * Closes a work sheet and records its produced output as stock. Approving loads the sheet with its
 * work order, bill of material and product, sets it to Closed and submits it. When the bill of
 * material names a product, a Produce process is submitted first for the sheet's quantity, in the
 * product's typical unit and the sheet's store, with a link back to the sheet.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.MRP.Common;
using Grassland.Services;
using Microsoft.Practices.Unity;

namespace Grassland.MRP.Services
{
	public class WorkSheetService : ServiceBase<WorkSheet>, IWorkSheetService
	{
		[Dependency]
		public IServiceBase<ProductProcessDTO> ProductProcessDTOs { get; set; }

		private WorkSheet approved(WorkSheet model)
		{
			model.Status = WorkSheetStatus.Closed;
            // Without a product, the sheet is still closed but no stock is produced.
            if(!model.WorkOrder.BillOfMaterial.ProductId.HasValue)
            {
                return model;
            }

            ProductProcessDTOs.Submit(new ProductProcessDTO
            {
                Type = ProductProcessType.Produce,
                ProductId = model.WorkOrder.BillOfMaterial.ProductId.Value,
                StockUnit = new StockUnit
                {
                    Quantity = model.Quantity,
                    Unit = model.WorkOrder.BillOfMaterial.Product.TypicalUnit,
                    StoreId = model.StoreId
                },
                DocLink = EntityLinkCreator.GenerateLink(model)
            });

			return model;
		}

		public WorkSheet WorkSheetApproved(int workSheetId)
		{
			// The include path loads the product whose TypicalUnit is used by approved.
			var model = GetItemById(workSheetId, new string[] { "WorkOrder.BillOfMaterial.Product" });
			var item = approved(model);
			// The Closed status is saved only here, after any Produce process has already been
			// submitted.
			item = Submit(item);
			return item;
		}
	}
}
