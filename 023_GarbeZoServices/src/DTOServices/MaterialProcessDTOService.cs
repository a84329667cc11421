/*
 * Turns a MaterialProcessDTO request into stock postings and a status change on one source
 * document. Submit dispatches on the DTO's Type to one of four public handlers. Each handler loads
 * its document with the navigation paths its private helper reads. The helper sets the new status
 * and posts one ProductProcessDTO per qualifying line, or a single Produce posting for a
 * worksheet, and then the handler saves the document through its own service. The two issue paths
 * first send all qualifying lines to the stock service's CheckStock in one call, before any
 * posting, and every handler returns a new DTO that only echoes the type and id it was given.
 */
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Enterprise.Domain.DTO.Material;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using Microsoft.Practices.Unity;
using ObsaLin.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarbeZo.Services.DTOServices
{
    /// <summary>
    /// Dependencies are set by Unity property injection, so these properties stay null unless the
    /// container builds the instance.
    /// </summary>
    public class MaterialProcessDTOService : IServiceBase<MaterialProcessDTO>, ICollectionService<MaterialProcessDTO>, IDeleteService<MaterialProcessDTO>
    {
        [Dependency]
        public IServiceBase<MaterialIssueNote> MaterialIssueNotes { get; set; }

        [Dependency]
        public IServiceBase<IndirectMaterialIssueNote> IndirectMaterialIssueNotes { get; set; }

        [Dependency]
        public IServiceBase<MaterialReturnNote> MaterialReturnNotes { get; set; }

        [Dependency]
        public IServiceBase<ProductProcessDTO> ProductProcessDTOs { get; set; }

        [Dependency]
        public IServiceBase<Product> Products { get; set; }

        [Dependency]
        public IServiceBase<WorkSheet> WorkSheets { get; set; }

        /// <summary>
        /// Used only to resolve IProductStockService at call time inside the two issue helpers.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        public MaterialProcessDTO GetItem(string id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public MaterialProcessDTO GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public IResultSet<MaterialProcessDTO> Query(QueryModel query)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Each branch reads only the id field that matches its Type, so the other id fields on the
        /// model are ignored; any Type not listed returns null and changes nothing.
        /// </summary>
        public virtual MaterialProcessDTO Submit(MaterialProcessDTO model)
        {
            if (model.Type == MaterialProcessType.InDirectMaterialIssueNote)
            {
                return IndirectMaterialIssueNoteProcessed(model.InDirectMaterialIssueNoteId);
            }
            if (model.Type == MaterialProcessType.MaterialIssueNote)
            {
                return MaterialIssueNoteProcessed(model.MaterialIssueNoteId);
            }
            if (model.Type == MaterialProcessType.MaterialReturnNote)
            {
                return MaterialReturnNoteProcessed(model.MaterialReturnNoteId);
            }
            if (model.Type == MaterialProcessType.WorkSheet)
            {
                return WorkSheetApproved(model.WorkSheetId);
            }
            return null;
        }

        public IEnumerable<MaterialProcessDTO> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(MaterialProcessDTO item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Mutates the loaded note in place and returns the same instance; the status change is not
        /// persisted here but by the caller's Submit.
        /// </summary>
        private IndirectMaterialIssueNote processed(IndirectMaterialIssueNote model)
        {
            model.Status = IndirectMaterialIssueNoteStatus.Processed;
            // A line qualifies only if it has a RawMaterialId, a quantity, and a RawMaterial whose
            // Type includes the Material flag; for example, a line with RawMaterialId 5 and
            // Quantity null is skipped, so it is neither stock-checked nor posted. Reading
            // RawMaterial.Type relies on the caller's include path, and serial numbers come from
            // the line's dynamic property bag under "Serials".
            var linesHaveMaterials = model.IndirectMaterialIssueNoteLines.Where(x => x.RawMaterialId.HasValue && x.RawMaterial.Type.HasFlag(ProductType.Material) && x.Quantity.HasValue)
                .Select(x => new { ProductId = x.RawMaterialId.Value, Quantity = x.Quantity.Value, Unit = x.Unit, Serials = x.Dynamic.GetProperty<List<string>>("Serials") }).ToList();
            // All qualifying lines are checked together, each tagged with the note's StoreId,
            // before the first posting below is submitted.
            this.Container.Resolve<IProductStockService>().CheckStock(linesHaveMaterials.Select(x => new StockUnit { ProductId = x.ProductId, Quantity = x.Quantity, StoreId = model.StoreId, Serials = x.Serials }).ToList());
            // One posting per qualifying line, in line order, each carrying a DocLink back to this
            // note.
            linesHaveMaterials.ForEach(x => {
                var product = Products.GetItem(x.ProductId.ToString());
                // The indirect issue is recorded as an indirect material issue rather than a
                // work-order issue.
                ProductProcessDTOs.Submit(new ProductProcessDTO {
                    Type = ProductProcessType.IndirectMaterialIssue,
                    RawMaterialId = x.ProductId,
                    StockUnit = new StockUnit
                    {
                        Quantity = x.Quantity,
                        Unit = x.Unit,
                        StoreId = model.StoreId,
                        Serials = x.Serials
                    },
                    DocLink = EntityLinkCreator.GenerateLink(model)
                }
                );
            });
            return model;
        }

        public MaterialProcessDTO IndirectMaterialIssueNoteProcessed(int indirectMaterialIssueNoteId)
        {
            // The include path loads each line's RawMaterial so the filter in processed can read
            // its Type.
            var note = IndirectMaterialIssueNotes.GetItemById(indirectMaterialIssueNoteId, new[] { "IndirectMaterialIssueNoteLines.RawMaterial" });
            // Stock movements are submitted line by line before the note itself is saved; a note
            // the stock check refuses posts none and is not marked Issued.
            var processedNote = processed(note);
            // The note is saved only after all postings; the returned DTO is built from the input
            // id, not from the saved note.
            processedNote = IndirectMaterialIssueNotes.Submit(processedNote);
            return new MaterialProcessDTO
            {
                Type = MaterialProcessType.InDirectMaterialIssueNote,
                InDirectMaterialIssueNoteId = indirectMaterialIssueNoteId
            };
        }

        /// <summary>
        /// Prepares lines before saving: each line gets the parent's Id as its foreign key, and its
        /// state is chosen by its own Id, so a line with Id 0 is marked added while one with Id 12
        /// is marked modified. The processing handler below saves through MaterialIssueNotes.Submit
        /// directly rather than this overload.
        /// </summary>
        public MaterialIssueNote Submit(MaterialIssueNote model)
        {
            model.MaterialIssueNoteLines.ToList().ForEach(x => {
                x.MaterialIssueNoteId = model.Id;
                if (x.Id == 0)
                    x.EntityHandler.MarkAsAdded();
                else
                    x.EntityHandler.MarkAsModified();
            });
            return MaterialIssueNotes.Submit(model);
        }

        /// <summary>
        /// Same flow as the indirect helper, but each posting is a MaterialIssue and the product
        /// goes into MaterialId rather than RawMaterialId.
        /// </summary>
        private MaterialIssueNote processed(MaterialIssueNote model)
        {
            model.Status = MaterialIssueNoteStatus.Processed;
            var linesHaveMaterials = model.MaterialIssueNoteLines.Where(x => x.RawMaterialId.HasValue && x.RawMaterial.Type.HasFlag(ProductType.Material) && x.Quantity.HasValue)
                .Select(x => new { ProductId = x.RawMaterialId.Value, Quantity = x.Quantity.Value, Unit = x.Unit, Serials = x.Dynamic.GetProperty<List<string>>("Serials") }).ToList();
            this.Container.Resolve<IProductStockService>().CheckStock(linesHaveMaterials.Select(x => new StockUnit { ProductId = x.ProductId, Quantity = x.Quantity, StoreId = model.StoreId, Serials = x.Serials }).ToList());
            linesHaveMaterials.ForEach(x => {
                var product = Products.GetItem(x.ProductId.ToString());
                ProductProcessDTOs.Submit(new ProductProcessDTO
                {
                    Type = ProductProcessType.MaterialIssue,
                    MaterialId = x.ProductId,
                    StockUnit = new StockUnit
                    {
                        Quantity = x.Quantity,
                        Unit = x.Unit,
                        StoreId = model.StoreId,
                        Serials = x.Serials
                    },
                    DocLink = EntityLinkCreator.GenerateLink(model)
                }
                );
            });
            return model;
        }

        public MaterialProcessDTO MaterialIssueNoteProcessed(int materialIssueNoteId)
        {
            // The include path supplies RawMaterial for the line filter in processed.
            var note = MaterialIssueNotes.GetItemById(materialIssueNoteId, new[] { "MaterialIssueNoteLines.RawMaterial" });
            var processedNote = processed(note);
            processedNote = MaterialIssueNotes.Submit(processedNote);
            return new MaterialProcessDTO
            {
                Type = MaterialProcessType.MaterialIssueNote,
                MaterialIssueNoteId = materialIssueNoteId
            };
        }

        /// <summary>
        /// Same line preparation as the issue-note overload: foreign key from the parent, and added
        /// or modified chosen by whether the line's Id is 0.
        /// </summary>
        public MaterialReturnNote Submit(MaterialReturnNote model)
        {
            model.MaterialReturnNoteLines.ToList().ForEach(x => {
                x.MaterialReturnNoteId = model.Id;
                if (x.Id == 0)
                    x.EntityHandler.MarkAsAdded();
                else
                    x.EntityHandler.MarkAsModified();
            });
            return MaterialReturnNotes.Submit(model);
        }

        /// <summary>
        /// Unlike the two issue helpers, no CheckStock call precedes these postings; each line
        /// posts a MaterialReturn with the product in ProductId.
        /// </summary>
        private MaterialReturnNote processed(MaterialReturnNote model)
        {
            model.Status = MaterialReturnNoteStatus.Processed;
            var linesHaveMaterials = model.MaterialReturnNoteLines.Where(x => x.RawMaterialId.HasValue && x.RawMaterial.Type.HasFlag(ProductType.Material) && x.Quantity.HasValue)
                .Select(x => new { ProductId = x.RawMaterialId.Value, Quantity = x.Quantity.Value, Unit = x.Unit, Serials = x.Dynamic.GetProperty<List<string>>("Serials") }).ToList();
            linesHaveMaterials.ForEach(x => {
                var product = Products.GetItem(x.ProductId.ToString());
                ProductProcessDTOs.Submit(new ProductProcessDTO
                {
                    Type = ProductProcessType.MaterialReturn,
                    ProductId = x.ProductId,
                    StockUnit = new StockUnit
                    {
                        Quantity = x.Quantity,
                        Unit = x.Unit,
                        StoreId = model.StoreId,
                        Serials = x.Serials
                    },
                    DocLink = EntityLinkCreator.GenerateLink(model)
                }
                );
            });
            return model;
        }

        public MaterialProcessDTO MaterialReturnNoteProcessed(int materialReturnNoteId)
        {
            // RawMaterial is needed by the line filter; WorkOrder is loaded as well, though the
            // helper does not read it.
            var note = MaterialReturnNotes.GetItemById(materialReturnNoteId, new[] { "MaterialReturnNoteLines.RawMaterial", "WorkOrder" });
            var processedNote = processed(note);
            processedNote = MaterialReturnNotes.Submit(processedNote);
            return new MaterialProcessDTO
            {
                Type = MaterialProcessType.MaterialReturnNote,
                MaterialReturnNoteId = materialReturnNoteId
            };
        }

        /// <summary>
        /// Marks the sheet Confirmed and posts at most one Produce movement; the sheet is mutated
        /// in place and saved by the caller.
        /// </summary>
        private WorkSheet approved(WorkSheet model)
        {
            model.Status = WorkSheetStatus.Confirmed;
            // With no product on the bill of material, nothing is produced, yet the sheet still
            // comes back Confirmed and WorkSheetApproved saves it that way.
            if (model.WorkOrder.BillOfMaterial.ProductId == null)
                return model;
            // The finished quantity is produced into the worksheet's store.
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
            }
            );
            return model;
        }

        public MaterialProcessDTO WorkSheetApproved(int workSheetId)
        {
            // The include path loads the work order, its bill of material and that product, all of
            // which approved dereferences for the product id and its TypicalUnit.
            var sheet = WorkSheets.GetItemById(workSheetId, new[] { "WorkOrder.BillOfMaterial.Product" });
            var approvedSheet = approved(sheet);
            // Saved after the Produce posting; the returned DTO carries only the type and the
            // input id.
            approvedSheet = WorkSheets.Submit(approvedSheet);
            return new MaterialProcessDTO
            {
                Type = MaterialProcessType.WorkSheet,
                WorkSheetId = workSheetId
            };
        }
    }
}
