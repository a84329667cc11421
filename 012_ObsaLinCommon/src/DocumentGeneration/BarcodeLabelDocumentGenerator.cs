/*
 * Builds the input a document renderer needs for barcode labels: the template's stream and type,
 * an optional document name taken from the view data, and the label list under a named data set.
 */
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObsaLin.Common.DocumentGeneration
{
    /// <summary>
    /// Barcode stickers: the labels go to "DataSet1" of the newest "BarcodeLabel" template (or of
    /// the template given); without labels, as for a template preview, one sample label is used.
    /// </summary>
    public class BarcodeLabelDocumentGenerator : DocumentGenerator<List<BarcodeLabelData>>
    {
        public override DocumentGenerationData PrepareDataForTemplate(List<BarcodeLabelData> labels = null, DocumentTemplate template = null, DocumentViewData viewData = null)
        {
            var result = new DocumentGenerationData();
            if (template == null)
            {
                var templates = Container.Resolve<IServiceBase<DocumentTemplate>>();
                // The filter is Entity SQL text; the last item the query returns is taken, then
                // fetched again by its id.
                var last = templates.GetCollection(string.Format("it.DocumentType = '{0}'", "BarcodeLabel")).LastOrDefault();
                if (last != null) template = templates.GetItemById(last.Id);
            }
            // With no template found, the stream and type stay unset, but the data is still filled
            // and returned.
            if (template != null)
            {
                result.TemplateStream = template.FileStream;
                result.Type = template.Type;
            }
            if (viewData != null) result.DocumentName = viewData.DocumentName;
            // Only null brings in the sample; an empty list is passed on as it is, giving no
            // labels.
            if (labels == null)
                labels = new List<BarcodeLabelData> { new BarcodeLabelData { Content = "0000000000", Name = "Sample", Date = DateTime.Now } };
            result.Data.Add(new Tuple<string, object>("DataSet1", labels));
            return result;
        }
    }
}
