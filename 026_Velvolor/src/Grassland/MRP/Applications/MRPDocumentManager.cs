/*
 * Produces document data for MRP types, selected by the DocumentType string. GetReportData maps
 * four inventory report types to an rdlc path. It adds the company name and current user as
 * parameters and one stock collection as "DataSet1". PrepareDataForTemplate resolves a generator
 * for the document type from the Unity container and passes it any template carried in
 * viewData.Data. Services and generators are resolved from the injected container on each call.
 * Unknown types give null from both methods, and so does an exception in PrepareDataForTemplate
 * that the exception policy does not rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Grassland.Foundation;
using Grassland.Domain;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;
using GarbeZo.Common;
using Grassland.MRP.Common;
using Grassland.Enterprise.Domain.DTO;

namespace Grassland.MRP.Applications
{
    public class MRPDocumentManager : IDocumentViewModule
    {
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        /// <summary>
        /// This loads every DocumentControl and keeps those whose DocumentTypeName matches.
        /// SingleOrDefault returns null when none match and throws when more than one matches.
        /// </summary>
        private DocumentControl getDocumentControl(String documentName)
        {
            var docService = Container.Resolve<IServiceBase<DocumentControl>>();
            return docService.GetCollection().Where(x => x.DocumentTypeName == documentName).SingleOrDefault();
        }

        public Tuple<String, List<Tuple<String, Object>>, List<Tuple<String, Object>>> GetReportData(DocumentViewData viewData)
        {
            var filePath = String.Empty;
            var datasets = new List<Tuple<String, Object>>();
            var parameters = new List<Tuple<String, Object>>();
            var invalidOperation = false;
            // The company and user are resolved before the type is checked, even for an unknown
            // type. First throws if no CompanyProfile exists, so that call fails before the
            // default case is ever reached.
            var company = Container.Resolve<IAsyncServiceBase<CompanyProfile>>().GetCollection().First();
            var user = Container.Resolve<IGrasslandSecurityGuard>().CurrentUser;

            switch (viewData.DocumentType)
            {
                case "FinishedGoodInventory":
                    filePath = @"Documents\FinishedGoodInventory.rdlc";
                    parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                    parameters.Add(new Tuple<string, object>("User", user));
                    var finishedGoodStockCollection = Container.Resolve<ICollectionService<FinishedGoodStockItem>>().GetCollection();
                    // The returned tuple holds the data sets second and the parameters third.
                    datasets.Add(new Tuple<string, object>("DataSet1", finishedGoodStockCollection));
                    break;

                case "RawMaterialInventory":
                    filePath = @"Documents\RawMaterialInventory.rdlc";
                    parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                    parameters.Add(new Tuple<string, object>("User", user));
                    var rawMaterialStockCollection = Container.Resolve<ICollectionService<RawMaterialStockItem>>().GetCollection();
                    datasets.Add(new Tuple<string, object>("DataSet1", rawMaterialStockCollection));
                    break;

                // The Currency variants load the same stock collections as the plain reports and
                // differ only in the rdlc file. For example, "FinishedGoodInventoryCurrency" uses
                // FinishedGoodInventory-Currency.rdlc with FinishedGoodStockItem data.
                case "FinishedGoodInventoryCurrency":
                    filePath = @"Documents\FinishedGoodInventory-Currency.rdlc";
                    parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                    parameters.Add(new Tuple<string, object>("User", user));
                    var finishedGoodStockCollectionCurrency = Container.Resolve<ICollectionService<FinishedGoodStockItem>>().GetCollection();
                    datasets.Add(new Tuple<string, object>("DataSet1", finishedGoodStockCollectionCurrency));
                    break;

                case "RawMaterialInventoryCurrency":
                    filePath = @"Documents\RawMaterialInventory-Currency.rdlc";
                    parameters.Add(new Tuple<string, object>("CompanyName", company.Name));
                    parameters.Add(new Tuple<string, object>("User", user));
                    var rawMaterialStockCollectionCurrency = Container.Resolve<ICollectionService<RawMaterialStockItem>>().GetCollection();
                    datasets.Add(new Tuple<string, object>("DataSet1", rawMaterialStockCollectionCurrency));
                    break;

                default:
                    // An unrecognized type such as "MaterialReturnNote" ends in null rather than
                    // in an empty tuple, so callers must check for null.
                    invalidOperation = true;
                    break;
            }

            if (invalidOperation)
                return null;
            return new Tuple<string, List<Tuple<string, object>>, List<Tuple<string, object>>>(filePath, datasets, parameters);
        }

        public DocumentGenerationData PrepareDataForTemplate(DocumentViewData viewData)
        {
            try
            {
                DocumentTemplate documentTemplate = null;
                // The key is tested through IDictionary first, so Data without a Template entry
                // leaves documentTemplate null. The `as` cast also yields null for a value that is
                // not a DocumentTemplate.
                if (((IDictionary<String, Object>)viewData.Data).ContainsKey("Template"))
                    documentTemplate = viewData.Data.Template as DocumentTemplate;
                switch (viewData.DocumentType)
                {
                    case "BillOfMaterial":
                        // Every generator receives null as its first argument, plus the template
                        // (which may be null) and the full viewData.
                        return Container.Resolve<BillOfMaterialDocumentGenerator>().PrepareDataForTemplate(null, documentTemplate, viewData);
                    case "WorkOrder":
                        return Container.Resolve<WorkOrderDocumentGenerator>().PrepareDataForTemplate(null, documentTemplate, viewData);
                    case "MaterialIssueNote":
                        return Container.Resolve<MaterialIssueNoteDocumentGenerator>().PrepareDataForTemplate(null, documentTemplate, viewData);
                    case "IndirectMaterialIssueNote":
                        return Container.Resolve<IndirectMaterialIssueNoteDocumentGenerator>().PrepareDataForTemplate(null, documentTemplate, viewData);
                    case "MaterialReturnNote":
                        return Container.Resolve<MaterialReturnNoteDocumentGenerator>().PrepareDataForTemplate(null, documentTemplate, viewData);
                    default:
                        // An unmatched type leaves the switch and reaches the final return null.
                        break;
                }
            }
            catch (Exception ex)
            {
                // Unless the "GrasslandPolicy" policy rethrows, control continues past this
                // handler and the method returns null.
                ExceptionManager.HandleException(ex, "GrasslandPolicy");
            }
            return null;
        }
    }
}
