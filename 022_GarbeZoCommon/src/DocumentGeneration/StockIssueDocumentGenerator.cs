/*
 * Builds the data that fills a stock-issue document template. PrepareDataForTemplate picks the
 * issue from one of three sources: a preview model copied through JSON, a stored issue loaded by
 * id with its lines and store, or a made-up sample. It then may append serials to line
 * descriptions and marks an unprocessed issue in its document id. Last, it hands off to a helper
 * chosen by template type, and that helper adds named data sets. When no template is passed, the
 * "StockIssue" document control's template is used.
 */
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarbeZo.Common.DocumentGeneration
{
    public class StockIssueDocumentGenerator : DocumentGenerator<StockIssue>
    {
        [Dependency]
        public IServiceBase<Store> Stores { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public override DocumentGenerationData PrepareDataForTemplate(StockIssue document, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var docData = new DocumentGenerationData();

            var control = getDocumentControl("StockIssue");

            // Only the presence of the "IsPreview" key counts, not its value. The Dynamic data of
            // the issue and of each line is serialized first, and then the model is deep-copied
            // through JSON, so later edits change the copy rather than the view model.
            if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("IsPreview"))
            {
                (viewData.Data.Model as StockIssue).Dynamic.Serialize();
                (viewData.Data.Model as StockIssue).StockIssueLines.ToList().ForEach(x => x.Dynamic.Serialize());
                document = JsonConvert.DeserializeObject<StockIssue>(JsonConvert.SerializeObject(viewData.Data.Model));

                // Update store information if the issue had been assigned to an existing store.
                if ((viewData.Data.Model as StockIssue).StoreId != null && (viewData.Data.Model as StockIssue).StoreId != 0)
                {
                    // A null or zero StoreId keeps whatever Store came through the JSON copy.
                    document.Store = Stores.GetItemById((viewData.Data.Model as StockIssue).StoreId);
                }
            }
            else if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
            {
                var service = Container.Resolve<IServiceBase<StockIssue>>();
                // The id is passed as a string, and the lines and store are requested with the
                // issue.
                document = service.GetItem((string)viewData.Data.Id.ToString(), "StockIssueLines", "Store");
            }
            else
            {
                // The sample is used when viewData is null, or when it has neither a preview flag
                // nor a non-null Id.
                document = prepareSampleStockIssue();
            }

            // With the setting on, each serial goes on its own line: a description "Bolt" with
            // serials "A1" and "B2" becomes "Bolt", "A1", "B2" on three lines. A missing or empty
            // list leaves the description as it is.
            if (ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Serial.ShowInStockIssueDescription))
            {
                document.StockIssueLines.ToList().ForEach(x =>
                {
                    var serials = x.Dynamic.GetProperty<List<string>>("Serials");
                    if (serials != null && serials.Count > 0)
                        x.Description = x.Description + Environment.NewLine + string.Join(Environment.NewLine, serials);
                });
            }

            if (viewData != null)
                docData.DocumentName = viewData.DocumentName;

            if (template == null)
                template = control.Template;

            docData.TemplateStream = template.FileStream;
            docData.Type = template.Type;

            // For a status S and an id 42, the id becomes "*S 42*", with S upper-cased.
            if (document.Status != StockIssueStatus.Processed)
                document.DocumentId = $"*{document.Status.ToString().ToUpperInvariant()} {document.DocumentId}*";

            // Any other template type adds no data sets, so only the stream and the type are
            // returned.
            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    prepareForMSReporting(docData, document, viewData);
                    break;
                case TemplateType.Docx:
                    prepareForDocx(docData, document, viewData);
                    break;
            }

            return docData;
        }

        private void prepareForMSReporting(DocumentGenerationData data, StockIssue document, DocumentViewData viewData = null)
        {
            var summaryProcessor = this.Container.Resolve<ReportSummaryProcessor>();
            // The report template binds its data to these data set names. Lines keep their stored
            // order here, unlike in the Docx path.
            data.Data.Add(new Tuple<string, object>("DataSet1", new List<object> { document }));
            data.Data.Add(new Tuple<string, object>("DataSet2", document.StockIssueLines));
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<object> { Company }));
        }

        private void prepareForDocx(DocumentGenerationData data, StockIssue document, DocumentViewData viewData = null)
        {
            var summaryProcessor = this.Container.Resolve<ReportSummaryProcessor>();
            data.Data.Add(new Tuple<string, object>("StockTransfer", new List<object> { document }));
            // Lines are sorted by Order in ascending order.
            data.Data.Add(new Tuple<string, object>("Lines", document.StockIssueLines.OrderBy(x => x.Order).ToList()));
            data.Data.Add(new Tuple<string, object>("Company", new List<object> { Company }));
        }

        private StockIssue prepareSampleStockIssue()
        {
            var doc = new StockIssue();

            var control = getDocumentControl("StockIssue");

            // The id previews the next serial and the current time; Serial is only read here.
            doc.Document.DocumentId = string.Format(control.DocumentIdFormat, control.Serial + 1, DateTime.Now);

            doc.Store = new Store { Name = "[Store Name]" };

            var line = new StockIssueLine
            {
                No = 1,
                Item = "Item 0123",
                Description = "Description 123",
                UnitValue = 123,
                Unit = "PCS",
                Quantity = 17
            };
            doc.StockIssueLines.Add(line);
            return doc;
        }
    }
}
