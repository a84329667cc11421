/*
 * Builds the data package for rendering a single bill of material through a document template.
 * PrepareDataForTemplate picks the document from the view data: a preview model, a record loaded
 * by Id, or a built-in sample. It then picks the template, falling back to the document control's
 * default. It marks the document number when the status is not Open, and hands off to one of two
 * helpers that fill named datasets in the layout that template type expects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Unity;

namespace Grassland.MRP.Common
{
    public class BillOfMaterialDocumentGenerator : DocumentGenerator<BillOfMaterial>
    {
        public override DocumentGenerationData PrepareDataForTemplate(BillOfMaterial document = null, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var data = new DocumentGenerationData();
            // The document control is fetched first because it supplies the default template when
            // none is passed in.
            var dCtrl = getDocumentControl("BillOfMaterial");
            // Data is read as a dictionary so that key presence is tested before Model or Id is
            // read as a dynamic member. A preview wins even when an Id is also present.
            if ((viewData != null) && (((IDictionary<String, Object>)viewData.Data).ContainsKey("IsPreview")))
            {
                document = viewData.Data.Model;
            }
            else if (viewData != null && ((IDictionary<String, Object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
            {
                var service = Container.Resolve<IServiceBase<BillOfMaterial>>();
                // The Id is converted to a string for the lookup, and the lines and product are
                // loaded with it so both template helpers can read them.
                document = service.GetItem((string)viewData.Data.Id.ToString(), "BillOfMaterialLines", "Product");
            }
            else
            {
                // This branch is reached when viewData is null or carries neither a preview flag
                // nor a usable Id, so a template can still be rendered.
                document = prepareSampleBillOfMaterial();
            }

            if (viewData != null) data.DocumentName = viewData.DocumentName;
            if (template == null) template = dCtrl.Template;
            data.TemplateStream = template.FileStream;
            data.Type = template.Type;

            // This changes the document object itself, including a preview model taken from the
            // caller. For example, DocumentId BOM-7 with status S becomes "*S BOM-7*", with S in
            // upper case.
            if (document.Status != BillOfMaterialStatus.Open)
                document.DocumentId = string.Format("*{0} {1}*", document.Status.ToString().ToUpperInvariant(), document.DocumentId);

            // Template types other than these two return data with a stream and type but no
            // datasets.
            switch (template.Type)
            {
                case TemplateType.MSReporting:
                    prepareForMSReporting(data, document, viewData);
                    break;
                case TemplateType.Docx:
                    prepareForDocx(data, document, viewData);
                    break;
            }

            return data;
        }

        private void prepareForMSReporting(DocumentGenerationData data, BillOfMaterial document, DocumentViewData viewData = null)
        {
            // The dataset names must match the report definition. The single document and the
            // company are each wrapped in a one-item list, and the lines are passed in their
            // loaded order.
            data.Data.Add(new Tuple<string, object>("DataSet1", new List<Object> { document }));
            data.Data.Add(new Tuple<string, object>("DataSet2", document.BillOfMaterialLines));
            data.Data.Add(new Tuple<string, object>("DataSet3", new List<Object> { Company }));
        }

        private void prepareForDocx(DocumentGenerationData data, BillOfMaterial document, DocumentViewData viewData = null)
        {
            data.Data.Add(new Tuple<string, object>("BillOfMaterial", new List<Object> { document }));
            // Unlike the report path, the Docx path sorts lines by Order before binding.
            data.Data.Add(new Tuple<string, object>("Lines", document.BillOfMaterialLines.OrderBy(x => x.Order).ToList()));
            data.Data.Add(new Tuple<string, object>("Company", new List<Object> { Company }));
        }

        private BillOfMaterial prepareSampleBillOfMaterial()
        {
            var result = new BillOfMaterial();
            var dCtrl = getDocumentControl("BillOfMaterial");
            // The sample number shows the next serial. Serial 41 passes 42 and the current time to
            // DocumentIdFormat.
            result.Document.DocumentId = string.Format(dCtrl.DocumentIdFormat, dCtrl.Serial + 1, DateTime.Now);
            var line1 = new BillOfMaterialLine { No = 1, ItemCode = "PART01", Name = "Part 01", Unit = "PCS", Quantity = 13 };
            var line2 = new BillOfMaterialLine { No = 2, ItemCode = "PART02", Name = "Part 02", Unit = "KG", Quantity = 1.8 };
            result.Product = new Product { Name = "Test Product" };
            result.BillOfMaterialLines.Add(line1);
            result.BillOfMaterialLines.Add(line2);
            return result;

        }
    }
}
