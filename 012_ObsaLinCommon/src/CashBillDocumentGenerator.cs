/*
 * Builds the data that a cash bill document template is filled from. PrepareDataForTemplate takes
 * the bill from one of three sources: a preview model copied through JSON, a stored bill loaded by
 * Id, or a sample built in code. It then appends serial numbers to line descriptions when
 * configured and marks bills that are not closed in their DocumentId. Finally it hands off by
 * template type to a preparer, which adds the bill, its lines, the company from getCompany, the
 * receipts and the tax summary under named data sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Foundation;
using Grassland.Domain;
using Microsoft.Practices.Unity;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Common;
using Newtonsoft.Json;

namespace ObsaLin.Common
{
    public class CashBillDocumentGenerator : DocumentGenerator<CashBill>
    {
        public override DocumentGenerationData PrepareDataForTemplate(CashBill cashBill = null, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            DocumentGenerationData data = new DocumentGenerationData();
            var docControl = getDocumentControl("CashBill");
            var documentTemplate = docControl.Template;

             // Preview wins over Id when both keys are present; only the presence of the IsPreview
             // key is checked, not its value.
             if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("IsPreview"))
             {
                 (viewData.Data.Model as CashBill).Dynamic.Serialize();
                 (viewData.Data.Model as CashBill).CashBillLines.ToList().ForEach(x => { x.Dynamic.Serialize(); x.CashBill = null; });
                 // The JSON round trip yields a separate bill, so the later edits to descriptions
                 // and DocumentId land on the copy.
                 cashBill = JsonConvert.DeserializeObject<CashBill>(JsonConvert.SerializeObject(viewData.Data.Model));
             }
              else if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
             {
                 var repos = Container.Resolve<IServiceBase<CashBill>>();
                 // The include paths load lines, receipts with their payment methods, and the
                 // sales order that the templates read.
                 cashBill = repos.GetItem((string)viewData.Data.Id.ToString(), new[] { "CashBillLines", "CashBillReceipts.PaymentMethod", "SalesOrder" });
             }
             else
             {
                 cashBill = prepareSampleCashBill();
             }
          

            if (ConfigurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Product.SerialTrackingInCashBill))
            {
                // For example, a line described as Widget with Serials A1 and B2 becomes Widget,
                // A1 and B2 on three lines; a null or empty list leaves the line unchanged.
                cashBill.CashBillLines.ToList().ForEach(x =>
                {
                    List<string> serials = x.Dynamic.GetProperty<List<string>>("Serials");

                    if(serials!=null && serials.Count>0)
                    {
                        x.Description = x.Description + Environment.NewLine + string.Join(Environment.NewLine, serials.ToArray());
                    }
                });
            }

            if (viewData != null)
            {
                data.DocumentName = viewData.DocumentName;
            }

            // Without a template argument, the template of the CashBill document control is used.
            if (template == null)
            {
                template = documentTemplate;
            }

            data.TemplateStream = template.FileStream;
            data.Type = template.Type;

            // A bill with status Open and id CB-001 would print as *OPEN CB-001*; only Closed
            // bills keep the plain id.
            if (cashBill.Status != CashBillStatus.Closed)
            {
                cashBill.DocumentId = String.Format("*{0} {1}*", cashBill.Status.ToString().ToUpperInvariant(), cashBill.DocumentId);
            }

            // Any other template type gets only the stream, type and document name, with no data
            // sets added.
            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    prepareForMSReporting(data, cashBill, viewData);
                    break;
                case TemplateType.Docx:
                    prepareForDocx(data, cashBill, viewData);
                    break;
            }
            return data;
        }

        /// <summary>
        /// Branch name, address, phone and fax are written onto the object returned by Company; a
        /// null, zero or negative BranchId or an unknown branch leaves it as it is.
        /// </summary>
        public CompanyProfile getCompany(CashBill document)
        {

            CompanyProfile company = Company;

            if (document.BranchId != null && document.BranchId > 0)
            {
                var enterpriseDB = Container.Resolve<IServiceBase<CompanyBranch>>();
                var branch = enterpriseDB.GetItemById(document.BranchId.Value);
                if (branch != null)
                {
                    company.Name = branch.Name;
                    company.Address = branch.Address;
                    company.Phone = branch.Phone;
                    company.Fax = branch.Fax;
                }
            }

            return company;


        }

        private void prepareForMSReporting(DocumentGenerationData data, CashBill cashBill, DocumentViewData viewData = null)
        {
            var summaryPreprocessor = Container.Resolve<ReportSummaryProcessor>();
            // Single objects are wrapped in one-element lists so each data set is a collection.
            data.Data.Add(new System.Tuple<string, object>("DataSet1", new List<object>() 
            { 
                cashBill
            }));

            // Lines go in their stored order here, unlike the Docx preparer.
            data.Data.Add(new System.Tuple<string, object>("DataSet2", cashBill.CashBillLines));
            data.Data.Add(new System.Tuple<string, object>("DataSet3", new List<object>() { getCompany(cashBill) }));
            data.Data.Add(new System.Tuple<string, object>("DataSet5", cashBill.CashBillReceipts));

            // The summary is taken as held on the bill and is not recomputed here.
            List<Grassland.Enterprise.Domain.DTO.TaxChargeItem> summary = cashBill.Summary;

            data.Data.Add(new System.Tuple<string, object>("DataSet4", summary));


        }

        private void prepareForDocx(DocumentGenerationData data, CashBill cashBill, DocumentViewData viewData = null)
        {
            var summaryPreprocessor = Container.Resolve<ReportSummaryProcessor>();
            data.Data.Add(new System.Tuple<string, object>("CashBill", new List<object>() 
            { 
                cashBill
            }));
            // Docx lines are sorted by Order before being handed to the template.
            data.Data.Add(new System.Tuple<string, object>("Lines", cashBill.CashBillLines.OrderBy(x => x.Order).ToList()));
            data.Data.Add(new System.Tuple<string, object>("Company", new List<object>() { getCompany(cashBill) }));
            data.Data.Add(new System.Tuple<string, object>("Receipts", cashBill.CashBillReceipts));
            List<Grassland.Enterprise.Domain.DTO.TaxChargeItem> summary = cashBill.Summary;

            data.Data.Add(new System.Tuple<string, object>("Summary", summary));



        }

        /// <summary>
        /// Builds a bill of placeholder values so a template can be rendered without stored data.
        /// </summary>
        private CashBill prepareSampleCashBill()
        {
            CashBill cashBill = new CashBill()
            {
                CustomerName = "[Company Name]",
                CustomerContactPerson = "[Contact Person]",
                CustomerEmail = "[Customer Email]",
                CustomerFax = "[Customer Fax]",
                CustomerPhone = "[Customer Phone]",
                OrderNo = "[Order Number]",
                BillTo = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4",
                ShipTo = "Shipping Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4"
            };

            cashBill.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";
            var docControl = getDocumentControl("CashBill");
            // The id previews the next number in sequence by filling the control's format with
            // Serial + 1 and the current time.
            cashBill.Document.DocumentId = string.Format(docControl.DocumentIdFormat, docControl.Serial + 1, DateTime.Now);

            cashBill.CashBillLines.Add(new CashBillLine()
            {
                No = 1,
                Item = "PRODUCT 012",
                Description = "Test Product for Invoice Template",
                Unit = "PCS",
                Quantity = 12,
                UnitValue = 34.50m
            });

            // A line with only a description and no quantity or value.
            cashBill.CashBillLines.Add(new CashBillLine()
            {
                Description = "Description only"
            });

            cashBill.CashBillLines.Add(new CashBillLine()
            {
                Description = "Delivery",
                Quantity = 1,
                UnitValue = 78.90m
            });

            // The summary is computed from the three sample lines through SummaryProcessor,
            // because the preparers read Summary rather than working it out.
            List<Grassland.Enterprise.Domain.DTO.TaxChargeItem> summary = this.SummaryProcessor.GetSummary(cashBill.Currency.ForeignCurrencyId, cashBill.CashBillLines.ToList<ITaxable>());

            cashBill.Summary = summary;

            // Receipts of 30 and 462.9 add up to 492.9, the same as the line values: 12 × 34.50 =
            // 414.00 plus 78.90.
            cashBill.CashBillReceipts.Add(new CashBillReceipt()
            {
                PaymentMethod = new PaymentMethod()
                {
                    Name = "Cash"
                },
                UnitValue = 30
            });

            cashBill.CashBillReceipts.Add(new CashBillReceipt()
            {
                PaymentMethod = new PaymentMethod()
                {
                    Name = "Credit Card"
                },
                PaymentDetail = "XXXX 1584",
                UnitValue = 462.9m
            });

            return cashBill;

        }
    }
}
