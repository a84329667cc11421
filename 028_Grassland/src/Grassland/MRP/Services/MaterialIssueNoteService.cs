/*
 * Handles material issue notes. Submit ties each line to the note and flags it for insert or
 * update before the base save. MaterialIssueNoteProcessed loads a note and checks its material
 * lines against stock in the note's store. It then posts one material-issue movement per line,
 * linked back to the note, and saves the note as Processed.
 */
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.MRP.Common;
using Grassland.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain.DTO;
using ObsaLin.Common;

namespace Grassland.MRP.Services
{
    public class MaterialIssueNoteService : ServiceBase<MaterialIssueNote>, IMaterialIssueNoteService
    {
        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public IServiceBase<ProductProcessDTO> ProductProcessDTOs { get; set; }


        public override MaterialIssueNote Submit(MaterialIssueNote model)
        {
            model.MaterialIssueNoteLines.ToList().ForEach(x =>
            {
                x.MaterialIssueNoteId = model.Id;

                // Id 0 marks a line that was never stored, so it is inserted; any other Id is
                // updated.
                if (x.Id == 0)
                {
                    x.EntityHandler.MarkAsAdded();
                }
                else
                {
                    x.EntityHandler.MarkAsModified();
                }
            });

            return base.Submit(model);
        }

        private MaterialIssueNote processed(MaterialIssueNote model)
        {
            model.Status = MaterialIssueNoteStatus.Processed;

            // Only lines with a raw material flagged as Material and a quantity are issued. Others
            // are skipped without stopping the status change. The filter reads RawMaterial.Type,
            // which relies on the include in MaterialIssueNoteProcessed.
            var productStockValues = model.MaterialIssueNoteLines.Where(x => x.RawMaterialId.HasValue && x.RawMaterial.Type.HasFlag(ProductType.Material) && x.Quantity.HasValue).Select(x =>
                   new { ProductId = x.RawMaterialId.Value, Quantity = x.Quantity.Value, Unit=x.Unit,  Serials = x.Dynamic.GetProperty<List<string>>("Serials") })
                   .ToList();

            Container.Resolve<IProductStockService>().CheckStock(productStockValues.Select(x => new StockUnit { ProductId = x.ProductId, Quantity = x.Quantity, StoreId = model.StoreId, Serials = x.Serials }).ToList());
            productStockValues.ForEach(x =>
            {
                var product = Products.GetItem(x.ProductId.ToString());

                // Each movement is submitted on its own; a note the stock check refuses posts none.
                ProductProcessDTOs.Submit(new ProductProcessDTO()
                {
                    Type = ProductProcessType.MaterialIssue,
                    MaterialId = x.ProductId,
                    StockUnit = new StockUnit()
                    {
                        Quantity = x.Quantity,
                        Unit=x.Unit,
                        StoreId = model.StoreId,
                        Serials = x.Serials
                    },
                    DocLink= EntityLinkCreator.GenerateLink(model)
                });
            });

            return model;
        }

        public MaterialIssueNote MaterialIssueNoteProcessed(int materialIssueNoteId)
        {
            // Saving goes through this class's Submit override, so the loaded lines are re-flagged
            // as modified along with the status. An exception in processed stops before the save.
            var materialIssueNoteOld = GetItemById(materialIssueNoteId, new string[] { "MaterialIssueNoteLines.RawMaterial" });

            var materialIssueNoteNew = processed(materialIssueNoteOld);

            materialIssueNoteNew = Submit(materialIssueNoteNew);

            return materialIssueNoteNew;
        }
    }
}
