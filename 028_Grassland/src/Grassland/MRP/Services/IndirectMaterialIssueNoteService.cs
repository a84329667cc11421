/*
 * Moves an indirect material issue note to Processed. Its qualifying lines are checked as one
 * batch against stock in the note's store. Each line is then posted as an indirect-material-issue
 * movement linked back to the note, and finally the note is saved. Products and ProductProcessDTOs
 * are filled by Unity property injection.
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
    public class IndirectMaterialIssueNoteService : ServiceBase<IndirectMaterialIssueNote>, IIndirectMaterialIssueNoteService
    {
        [Dependency ]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public IServiceBase<ProductProcessDTO> ProductProcessDTOs { get; set; }

        private IndirectMaterialIssueNote processed(IndirectMaterialIssueNote model)
        {
            model.Status = IndirectMaterialIssueNoteStatus.Processed;

            // Only lines with a raw material flagged as Material and a quantity count. Other lines
            // are skipped, yet the note is still marked Processed. Reading RawMaterial.Type needs
            // that navigation loaded, which the include in IndirectMaterialIssueNoteProcessed
            // supplies. Serials come from each line's dynamic "Serials" property.
            var productStockValues = model.IndirectMaterialIssueNoteLines.Where(x => x.RawMaterialId.HasValue && x.RawMaterial.Type.HasFlag(ProductType.Material) && x.Quantity.HasValue).Select(x =>
                   new { ProductId = x.RawMaterialId.Value, Quantity = x.Quantity.Value, Unit = x.Unit,  Serials = x.Dynamic.GetProperty<List<string>>("Serials") })
                   .ToList();

            Container.Resolve<IProductStockService>().CheckStock(productStockValues.Select(x => new StockUnit { ProductId = x.ProductId, Quantity = x.Quantity, StoreId = model.StoreId, Serials = x.Serials }).ToList());
            productStockValues.ForEach(x =>
            {
                var product = Products.GetItem(x.ProductId.ToString());

                // Each movement is submitted on its own; a note the stock check refuses posts none.
                ProductProcessDTOs.Submit(new ProductProcessDTO()
                {
                    Type = ProductProcessType.IndirectMaterialIssue,
                    RawMaterialId = x.ProductId,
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

        public IndirectMaterialIssueNote IndirectMaterialIssueNoteProcessed(int indirectMaterialIssueNoteId)
        {
            // The note is saved only after processed returns, so an exception from the stock check
            // or from a movement stops before the save and leaves the stored status unchanged.
            var indirectMaterialIssueNoteOld = GetItemById(indirectMaterialIssueNoteId, new string[] { "IndirectMaterialIssueNoteLines.RawMaterial" });

            var indirectMaterialIssueNoteNew = processed(indirectMaterialIssueNoteOld);

            indirectMaterialIssueNoteNew = Submit(indirectMaterialIssueNoteNew);

            return indirectMaterialIssueNoteNew;
        }

    }
}
