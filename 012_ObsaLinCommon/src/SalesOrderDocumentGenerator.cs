/*
 * Builds the data that a sales order print template is filled with. PrepareDataForTemplate takes
 * the order from one of three sources: a preview model copied through JSON, a stored order loaded
 * by id, or a filled-in sample. It then settles the template, marks the document id of any order
 * that is not open, and passes the order to the method for the template's type. Those methods add
 * named tuples to the result, and both call getCompany so that branch details can replace the
 * company header.
 */
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Common
{
    public class SalesOrderDocumentGenerator : DocumentGenerator<SalesOrder>
    {
        /// <summary>
        /// The document argument is reassigned in each of the three branches below, so the order
        /// always comes from viewData or from the sample.
        /// </summary>
        public override DocumentGenerationData PrepareDataForTemplate(SalesOrder document = null, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();

            // The control's template is read before the branches so it can stand in when no
            // template is passed.
            var control = getDocumentControl("SalesOrder");
            var currentTmplate = control.Template;

            // Preview path: clearing each line's SalesOrder back-reference breaks the
            // order-to-line cycle, which Newtonsoft rejects by default when serializing. This
            // changes the preview model's lines in place.
            if (viewData != null && ((IDictionary<String, Object>)viewData.Data).ContainsKey("IsPreview"))
            {
                (viewData.Data.Model as SalesOrder).Dynamic.Serialize();
                (viewData.Data.Model as SalesOrder).SalesOrderLines.ToList().ForEach(x =>
               {
                   x.Dynamic.Serialize();
                   x.SalesOrder = null;
               });
                // The JSON round trip yields a separate SalesOrder, so the DocumentId rewrite
                // below lands on the copy, not on viewData's model.
                document = JsonConvert.DeserializeObject<SalesOrder>(
                    JsonConvert.SerializeObject(viewData.Data.Model)
                    );
            }
            else if (viewData != null && ((IDictionary<String, Object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
            {
                // Runs only when the data has an "Id" key with a non-null value.
                var itemService = Container.Resolve<IServiceBase<SalesOrder>>();
                // The include paths load the lines, plus the receipts with their payment methods,
                // which both prepare methods read.
                document = itemService.GetItem((string)viewData.Data.Id.ToString(), new string[] { "SalesOrderLines", "SalesOrderReceipts.PaymentMethod" });
            }
            else
            {
                // Reached when viewData is null or has neither a preview flag nor an id.
                document = prepareSample();
            }

            if (viewData != null)
            {
                result.DocumentName = viewData.DocumentName;
            }

            if (template == null)
            {
                template = currentTmplate;
            }

            result.TemplateStream = template.FileStream;
            result.Type = template.Type;

            // For example, a status named X with DocumentId "SO-7" becomes "*X SO-7*"; open orders
            // keep their id.
            if(document.Status != SalesOrderStatus.Open)
            {
                document.DocumentId = string.Format("*{0} {1}*", document.Status.ToString().ToUpperInvariant(), document.DocumentId); 
            }

            // For any other template type, Data stays empty and only the stream and type are set.
            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    prepareForMSReporting(result, document, viewData);
                    break;
                case TemplateType.Docx:
                    prepareForDocx(result, document, viewData);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Starts from the Company profile and overwrites its name, address, phone and fax with the
        /// branch's. A null or non-positive BranchId, or a branch that is not found, leaves it as
        /// it was.
        /// </summary>
        public CompanyProfile getCompany(SalesOrder document)
        {
            var result = Company;

            if (document.BranchId != null && document.BranchId > 0)
            {
                var branchService = Container.Resolve<IServiceBase<CompanyBranch>>();
                var branch = branchService.GetItemById(document.BranchId.Value, null);

                if (branch != null)
                {
                    result.Name = branch.Name;
                    result.Address = branch.Address;
                    result.Phone = branch.Phone;
                    result.Fax = branch.Fax;
                }
            }

            return result;
        }

        /// <summary>
        /// The header and company are each wrapped in a one-item list, while lines and receipts are
        /// passed as their collections, all under DataSet names.
        /// </summary>
        private void prepareForMSReporting(DocumentGenerationData data, SalesOrder salesOrder, DocumentViewData viewData = null)
        {
            var summaryProcessor = Container.Resolve<ReportSummaryProcessor>();
            data.Data.Add(new Tuple<string, object>("DataSet1", new List<object> { salesOrder }));
            data.Data.Add(new Tuple<string, object>("DataSet2", salesOrder.SalesOrderLines));
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<object> { getCompany(salesOrder) }));
            data.Data.Add(new Tuple<string, object>("DataSet5", salesOrder.SalesOrderReceipts));

            var summary =  salesOrder.Summary; 
            data.Data.Add(new Tuple<string, object>("DataSet4", summary));
        }

        private void prepareForDocx(DocumentGenerationData data, SalesOrder salesOrder, DocumentViewData viewData = null)
        {
            var summaryProcessor = Container.Resolve<ReportSummaryProcessor>(); 
            data.Data.Add(new Tuple<string, object>("SalesOrder", new List<object> { salesOrder }));
            // Unlike the MSReporting path, the lines here are sorted by their Order value before
            // binding.
            data.Data.Add(new Tuple<string, object>("Lines", salesOrder.SalesOrderLines.OrderBy(x => x.Order).ToList()));
            data.Data.Add(new Tuple<string, object>("Company", new List<object> { getCompany(salesOrder) }));
            data.Data.Add(new Tuple<string, object>("Receipts", salesOrder.SalesOrderReceipts));

            var summary = salesOrder.Summary;
            data.Data.Add(new Tuple<string, object>("Summary", summary));
        }

        /// <summary>
        /// Placeholder order for previewing a template when there is no real order to show.
        /// </summary>
        private SalesOrder prepareSample()
        {
            var o = new SalesOrder();
            o.CustomerName = "[Company Name]";
            o.CustomerContactPerson = "[Contact Person]";
            o.CustomerEmail = "[Customer Email]";
            o.CustomerFax = "[Customer Fax]";
            o.CustomerPhone = "[Customer Phone]";
            o.OrderNo = "[Order Number]";
            o.BillTo = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            o.ShipTo = "Shipping Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            o.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";

            var control = getDocumentControl("SalesOrder");
            // The format gets the next serial and the current time, e.g. "SO{0:0000}" with Serial
            // 41 gives "SO0042". The serial itself is not advanced.
            o.Document.DocumentId = string.Format(control.DocumentIdFormat, control.Serial + 1, DateTime.Now);

            var line1 = new SalesOrderLine();
            line1.No = 1;
            line1.Item = "PRODUCT 012";
            line1.Description = "Test Product for Invoice Template";
            line1.Unit = "PCS";
            line1.Quantity = 12;
            line1.UnitValue = 34.50m;
            o.SalesOrderLines.Add(line1);

            // Lines with only a description or without an item show how sparse rows render.
            var line2 = new SalesOrderLine();
            line2.Description = "Description only";
            o.SalesOrderLines.Add(line2);

            var line3 = new SalesOrderLine();
            line3.Description = "Delivery";
            line3.Quantity = 1;
            line3.UnitValue = 78.90m;
            o.SalesOrderLines.Add(line3);

            // The line values total 12 × 34.50 = 414.00 plus 78.90, which is 492.90 before
            // anything the summary adds.
            var summary = SummaryProcessor.GetSummary(o.Currency.ForeignCurrencyId,
                                     ((IEnumerable<ITaxable>)o.SalesOrderLines).ToList());


            o.Summary = summary;


            // The receipts, 30 + 462.9, also total 492.9, so they match the line total above.
            var receipt1 = new SalesOrderReceipt();
            receipt1.PaymentMethod = new PaymentMethod { Name = "Cash" };
            receipt1.UnitValue = 30;

            var receipt2 = new SalesOrderReceipt();
            receipt2.PaymentMethod = new PaymentMethod { Name = "Credit Card" };
            receipt2.PaymentDetail = "XXXX 1584";
            receipt2.UnitValue = 462.9m;

            o.SalesOrderReceipts.Add(receipt1);
            o.SalesOrderReceipts.Add(receipt2);

            return o;
        }
    }
}
