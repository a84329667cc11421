/*
 * Builds the named data sets that an invoice document template is filled from.
 * PrepareDataForTemplate takes the invoice from one of three sources: the preview model in the
 * view data, a stored invoice loaded by Id, or a built-in sample. It then optionally appends
 * serial numbers to line descriptions, marks the number of invoices in other statuses, and picks
 * the template. Last, it hands the invoice to the fill method for that template type. Both fill
 * methods add the invoice, its lines, the issuing company and the summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using ZXing;
using ZXing.QrCode;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;

namespace ObsaLin.Common
{
    public class InvoiceDocumentGenerator : DocumentGenerator<Invoice>
    {
        /// <summary>
        /// Overriden PrepareDataForTemplate to retrieve 'Invoice' DataSet
        /// This DataSet contains one Invoice only
        /// </summary>
        public override DocumentGenerationData PrepareDataForTemplate(
            Invoice invoice = null, DocumentTemplate template = null, DocumentViewData viewData = null)
        {

            var output = new DocumentGenerationData();

            // The control is read before the source is chosen because its Template is the fallback
            // when the caller passes no template.
            var control = getDocumentControl("Invoice");
            var defaultTemplate = control.Template;

            if (viewData != null && (((IDictionary<string, object>)viewData.Data).ContainsKey("IsPreview")))
            {
                //If IsPreview is in ViewData
                //Get the Invoice, Serialize the Invoice's dynamic property, return it

                invoice = viewData.Data.Model as Invoice;
                // Dynamic properties are serialized before the JSON round-trip below. Each line's
                // Invoice back-reference is cleared first, because Newtonsoft's default settings
                // throw on the line-to-invoice-to-lines reference loop.
                invoice.Dynamic.Serialize();

                invoice.InvoiceLines.ToList().ForEach(x => { x.Dynamic.Serialize(); x.Invoice = null; });
                // The round-trip builds a separate copy, so the DocumentId and description changes
                // further down do not alter the model held in the view data.
                invoice = JsonConvert.DeserializeObject<Invoice>(JsonConvert.SerializeObject(viewData.Data.Model));

            }
            else if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
            {
                //Get Invoice object if an Id is present in the DocumentViewData
                var invoiceService = Container.Resolve<Grassland.Foundation.IServiceBase<Invoice>>();
                // The Id is passed as a string, and the include list loads the lines and sales
                // orders together with the invoice.
                invoice = invoiceService.GetItem(((string)viewData.Data.Id.ToString()), new string[] { "InvoiceLines", "SalesOrders" });
            }
            else
                invoice = prepareSampleInvoice();


            /*
 * Checks configuration i.e.Product: Serial Tracking In Invoice
 * if true, concatenate description with serials
 */
            if (ConfigurationManager.Set<EnterpriseConfiguration>().Get(x => x.Product.SerialTrackingInInvoice))
            {
                // Changes made here land on the line objects themselves. For example, a line
                // "Cable" with serials A1 and A2 becomes "Cable", A1 and A2 on three lines. Lines
                // with a null or empty serial list keep their description.
                invoice.InvoiceLines.ToList().ForEach(x =>
                {
                    var serials = x.Dynamic.GetProperty<List<String>>("Serials");
                    if (serials != null && serials.Count > 0)
                    {
                        x.Description = x.Description + Environment.NewLine + String.Join(Environment.NewLine, serials.ToArray());
                    }
                });
            }

            if (viewData != null)
                output.DocumentName = viewData.DocumentName;

            // With no template given, the document control's template is used, and its stream and
            // type drive the rest of the method.
            if (template == null)
                template = defaultTemplate;
            output.TemplateStream = template.FileStream;
            output.Type = template.Type;

            // Any status other than Open, Draft, Closed or PartialPaid gets its number wrapped
            // so it stands out on the page, for example "*CANCELED INV-0042*" for a status named
            // Canceled.
            if (invoice.Status != InvoiceStatus.Open && invoice.Status != InvoiceStatus.Draft && invoice.Status != InvoiceStatus.Closed && invoice.Status != InvoiceStatus.PartialPaid)
            {
                invoice.DocumentId = string.Format("*{0} {1}*", invoice.Status.ToString().ToUpperInvariant(), invoice.DocumentId);
            }

            // For any other template type only the name, stream and type are set, and output.Data
            // stays empty.
            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    prepareForMSReporting(output, invoice, viewData);

                    break;
                case TemplateType.Docx:
                    prepareForDocx(output, invoice, viewData);

                    break;

            }

            return output;
        }

        /// <summary>
        /// When the invoice has a branch that resolves, the branch name, address, phone and fax are
        /// written onto the profile that Company returns. Other profile fields keep the company
        /// values.
        /// </summary>
        public CompanyProfile getCompany(Invoice invoice)
        {
            CompanyProfile company = Company;

            // A null, zero or negative BranchId leaves the company details unchanged. An unknown
            // branch id does the same, through the null check below.
            if (invoice.BranchId.HasValue && invoice.BranchId.Value > 0)
            {
                var branchService = Container.Resolve<Grassland.Foundation.IServiceBase<CompanyBranch>>();
                var branch = branchService.GetItemById(invoice.BranchId.Value);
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

        private void prepareForMSReporting(DocumentGenerationData data, Invoice invoice, DocumentViewData viewData = null)
        {
            var reportSummaryProcessor = Container.Resolve<ReportSummaryProcessor>();

            // The report template must bind to these positional names DataSet1 to DataSet4. Single
            // objects are wrapped in one-item lists so that every data set is a collection.
            data.Data.Add(new Tuple<string, object>("DataSet1", new List<Object>() { invoice }));
            data.Data.Add(new Tuple<string, object>("DataSet2", invoice.InvoiceLines));
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<Object>() { getCompany(invoice) }));

            var summary = invoice.Summary;

            data.Data.Add(new Tuple<string, object>("DataSet4", summary));

        }

        private void prepareForDocx(DocumentGenerationData data, Invoice invoice, DocumentViewData viewData = null)
        {
            var reportSummaryProcessor = Container.Resolve<ReportSummaryProcessor>();

            // Unlike the MSReporting path, the Docx path sorts the lines by their Order value
            // before binding them.
            var lines = invoice.InvoiceLines.OrderBy(x => x.Order).ToList();


            // Docx templates bind to the names Invoice, Lines, Company and Summary.
            data.Data.Add(new Tuple<string, object>("Invoice", new List<Object>() { invoice }));
            data.Data.Add(new Tuple<string, object>("Lines", lines));
            data.Data.Add(new Tuple<string, object>("Company", new List<Object>() { getCompany(invoice) }));

            var summary = invoice.Summary;

            data.Data.Add(new Tuple<string, object>("Summary", summary));

        }

        private Invoice prepareSampleInvoice()
        {

            var invoice = new Invoice();
            invoice.CustomerName = "[Company Name]";
            invoice.CustomerContactPerson = "[Contact Person]";
            invoice.CustomerEmail = "[Customer Email]";
            invoice.CustomerFax = "[Customer Fax]";
            invoice.CustomerPhone = "[Customer Phone]";
            invoice.OrderNo = "[Order Number]";
            invoice.BillTo = "Billing Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            invoice.ShipTo = "Shipping Address Line 1\nAddress Line 2\nAddress Line 3\nAddress Line 4";
            invoice.Document.Remark = "Remark Line 1\nRemark Line 2\nRemark Line 3";

            var control = getDocumentControl("Invoice");
            // The sample number is built from the control's format with the next serial and the
            // current time. For example, a Serial of 41 gives 42, and the control's own counter is
            // not changed.
            invoice.Document.DocumentId = string.Format(control.DocumentIdFormat, (control.Serial + 1), DateTime.Now);

            var line = new InvoiceLine();
            line.No = 1;
            line.Item = "PRODUCT 012";
            line.Description = "Test Product for Invoice Template";
            line.Unit = "PCS";
            line.Quantity = 12.00;
            line.UnitValue = 34.56M;
            invoice.InvoiceLines.Add(line);

            // This line carries only a description, so its quantity and unit value stay at their
            // defaults.
            line = new InvoiceLine();
            line.Description = "Description only";
            invoice.InvoiceLines.Add(line);

            line = new InvoiceLine();
            line.Description = "Delivery";
            line.Quantity = 1;
            line.UnitValue = 78.90M;
            invoice.InvoiceLines.Add(line);

            // The summary is computed from the three sample lines in the invoice's foreign
            // currency and stored on the invoice, which gives both fill methods a Summary entry to
            // bind.
            var summary = SummaryProcessor.GetSummary(invoice.Currency.ForeignCurrencyId, invoice.InvoiceLines.ToList());
            invoice.Summary = summary;


            return invoice;
        }

    }

}
