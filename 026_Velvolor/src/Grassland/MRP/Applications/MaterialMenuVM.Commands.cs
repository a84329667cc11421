/*
 * Opens inventory reports from the material menu. genericReport maps an action name to one of four
 * report generator types. It then asks the navigation service for a document built by that
 * generator, passing a DocumentViewData whose name and type are both the action name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.MRP.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.MRP.Common.DocumentGeneration;

namespace Grassland.MRP.Applications
{
    public partial class MaterialMenuVM
    {
        /// <summary>
        /// The comparison is exact and case-sensitive, so an actionName that matches none of the
        /// four strings falls through every branch and opens nothing. For example,
        /// "RawMaterialInventoryCurrency" selects RawMaterialInventoryCurrencyReportGenerator, with
        /// DocumentName and DocumentType both set to "RawMaterialInventoryCurrency".
        /// </summary>
        void genericReport(String actionName)
        {
            var query = new Microsoft.Practices.Prism.UriQuery();
            // The branches differ only in the generator type; the currency variants use generator
            // classes separate from the plain inventory ones.
            if(actionName == "FinishedGoodsInventory")
            {
                query.Add("targetType", typeof(FinishedGoodInventoryReportGenerator).AssemblyQualifiedName);
                query.Add("documentType", actionName);
                var generationData = new DocumentViewData
                {
                    DocumentName = actionName,
                    DocumentType = actionName,
                };
                NavigationService.RequestDocument(typeof(FinishedGoodInventoryReportGenerator), generationData);
            }
            else if (actionName == "FinishedGoodsInventoryCurrency")
            {
                query.Add("targetType", typeof(FinishedGoodInventoryCurrencyReportGenerator).AssemblyQualifiedName);
                query.Add("documentType", actionName);
                var generationData = new DocumentViewData
                {
                    DocumentName = actionName,
                    DocumentType = actionName,
                };
                NavigationService.RequestDocument(typeof(FinishedGoodInventoryCurrencyReportGenerator), generationData);
            }
            else if (actionName == "RawMaterialInventory")
            {
                query.Add("targetType", typeof(RawMaterialInventoryReportGenerator).AssemblyQualifiedName);
                query.Add("documentType", actionName);
                var generationData = new DocumentViewData
                {
                    DocumentName = actionName,
                    DocumentType = actionName,
                };
                NavigationService.RequestDocument(typeof(RawMaterialInventoryReportGenerator), generationData);
            }
            else if (actionName == "RawMaterialInventoryCurrency")
            {
                query.Add("targetType", typeof(RawMaterialInventoryCurrencyReportGenerator).AssemblyQualifiedName);
                query.Add("documentType", actionName);
                var generationData = new DocumentViewData
                {
                    DocumentName = actionName,
                    DocumentType = actionName,
                };
                NavigationService.RequestDocument(typeof(RawMaterialInventoryCurrencyReportGenerator), generationData);
            }
        }

    }
}
