/*
 * Builds the data that fills a stock receive document template. PrepareDataForTemplate first picks
 * its source record: a preview model copied through a JSON round trip, a stored record loaded by
 * Id, or a built sample. It then may append serial numbers to line descriptions and marks the
 * document id of records that are not processed. Finally it chooses the template and passes the
 * record to one of two format helpers, which add named data sets. The injected Stores and
 * ConfigurationManager properties must be set before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;
using Grassland.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using System.IO;
using Grassland.Declarative;

namespace GarbeZo.Common.DocumentGeneration
{
    public class StockReceivedDocumentGenerator : DocumentGenerator<StockReceive>
    {
        [Dependency]
        public IServiceBase<Store> Stores { get; set; }

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        public override DocumentGenerationData PrepareDataForTemplate(StockReceive document, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData result = new DocumentGenerationData();
            DocumentControl documentControl = this.getDocumentControl("StockReceive");

            // A preview key wins over an Id key. Dynamic properties are serialized first so that
            // the JSON round trip carries them into a new object, which leaves the view model
            // itself untouched.
            if (viewData != null && ((IDictionary<string, dynamic>)viewData.Data).ContainsKey("IsPreview"))
            {
                (viewData.Data.Model as StockReceive).Dynamic.Serialize();
                (viewData.Data.Model as StockReceive).StockReceiveLines.ToList().ForEach(x => x.Dynamic.Serialize());
                document = JsonConvert.DeserializeObject<StockReceive>(JsonConvert.SerializeObject(viewData.Data.Model));

                // The store is looked up only when StoreId is neither null nor zero. Otherwise the
                // copy keeps whatever Store the JSON produced.
                if ((viewData.Data.Model as StockReceive).StoreId != null && (viewData.Data.Model as StockReceive).StoreId != 0)
                {
                    document.Store = Stores.GetItemById((viewData.Data.Model as StockReceive).StoreId, null);
                }
            }
            else if (viewData != null && ((IDictionary<string, dynamic>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
            {
                // Lines and Store are loaded with the record because the later steps and the
                // format helpers read them.
                IServiceBase<StockReceive> stockTransferService = this.Container.Resolve<IServiceBase<StockReceive>>();
                document = stockTransferService.GetItem((string)viewData.Data.Id.ToString(), new string[]
                {
                    "StockReceiveLines",
                    "Store"
                });
            }
            else
            {
                // Neither a preview nor an Id was supplied, so a sample record is used.
                document = this.prepareSampleStockReceive();
            }

            // Serials come from each line's dynamic "Serials" property. For example, a description
            // "Bolt" with serials A1 and B2 becomes "Bolt", "A1" and "B2" on separate lines. Lines
            // with no serials, or an empty list, stay as they are.
            if (ConfigurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Serial.ShowInStockReceiveDescription))
            {
                document.StockReceiveLines.ToList().ForEach(x =>
                {
                    var serials = x.Dynamic.GetProperty<List<string>>("Serials");
                    if (serials != null && serials.Count > 0)
                    {
                        x.Description = x.Description + Environment.NewLine + string.Join(Environment.NewLine, serials.ToArray());
                    }
                });
            }

            if (viewData != null) result.DocumentName = viewData.DocumentName;

            // A template passed by the caller takes priority over the control's default template.
            if (template == null) template = documentControl.Template;
            result.TemplateStream = template.FileStream;
            result.Type = template.Type;

            // The status name is upper-cased and wrapped with the id in asterisks. For example,
            // status S and id 42 give "*S 42*".
            if (document.Status != StockReceiveStatus.Processed)
            {
                document.DocumentId = string.Format("*{0} {1}*",
                    document.Status.ToString().ToUpperInvariant(), document.DocumentId);
            }

            // For any other template type, no data sets are added, and the result holds only the
            // name, stream and type.
            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    this.prepareForMSReporting(result, document, viewData);
                    break;
                case TemplateType.Docx:
                    this.prepareForDocx(result, document, viewData);
                    break;
            }
            return result;
        }

        private void prepareForMSReporting(DocumentGenerationData data, StockReceive document,
            DocumentViewData viewData = null)
        {
            this.Container.Resolve<ReportSummaryProcessor>();
            // The record and the company are each wrapped in a one-item list. The lines are passed
            // in their stored order.
            data.Data.Add(new Tuple<string, object>("DataSet1", new List<object> { document }));
            data.Data.Add(new Tuple<string, object>("DataSet2", document.StockReceiveLines));
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<object> { Company }));
        }

        private void prepareForDocx(DocumentGenerationData data, StockReceive document,
            DocumentViewData viewData = null)
        {
            this.Container.Resolve<ReportSummaryProcessor>();
            // The Docx helper names its data sets differently from the reporting helper. It also
            // sorts the lines by Order.
            data.Data.Add(new Tuple<string, object>("StockTransfer", new List<object> { document }));
            data.Data.Add(new Tuple<string, object>("Lines",
                document.StockReceiveLines.OrderBy(x => x.Order).ToList()));
            data.Data.Add(new Tuple<string, object>("Company", new List<object> { Company }));
        }

        private StockReceive prepareSampleStockReceive()
        {
            StockReceive document = new StockReceive();

            var control = this.getDocumentControl("StockReceive");
            // The id uses the control's format with the next serial (Serial + 1) and the current
            // time. Serial itself is not changed here.
            document.Document.DocumentId = string.Format(control.DocumentIdFormat, control.Serial + 1, DateTime.Now);

            document.Store = new Store
            {
                Name = "[Store Name]"
            };

            StockReceiveLine line = new StockReceiveLine();
            line.No = 1;
            line.Item = "Item 0123";
            line.Description = "Description 123";
            line.UnitValue = 123;
            line.Unit = "PCS";
            line.Quantity = 17;
            document.StockReceiveLines.Add(line);

            return document;
        }
    }
}
