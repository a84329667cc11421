/*
 * Builds the report data for a material issue note from one of three sources: the preview model
 * carried in the view data, a note loaded by its id, or a built-in sample note. The template comes
 * from the caller or from the "MaterialIssueNote" document control. The note's id is marked when
 * the note is not processed. The data is then filled into named datasets whose names depend on
 * whether the template is MS Reporting or Docx.
 */
#pragma warning disable 1591

using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace Grassland.MRP.Common
{
	public class MaterialIssueNoteDocumentGenerator : DocumentGenerator<MaterialIssueNote>
	{
		/// <summary>
		/// Prepares the data for the specific template file
		/// </summary>
		public override DocumentGenerationData PrepareDataForTemplate(MaterialIssueNote document = null, Domain.DocumentTemplate template = null, DocumentViewData viewData = null)
		{
			// The document argument is replaced in every branch below. The preview flag wins over
			// an id, and when neither is present a sample note is used.
			var data = new DocumentGenerationData();
			var control = getDocumentControl("MaterialIssueNote");

			//wee don't use the data if this file is generated in preview mode
			if ((viewData != null) && ((IDictionary<string, Object>)viewData.Data).ContainsKey("IsPreview"))
				document = viewData.Data.Model;
			else if ((viewData != null) && (((IDictionary<string, Object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null))
				document = Container.Resolve<IServiceBase<MaterialIssueNote>>().GetItem(viewData.Data.Id.ToString(), "MaterialIssueNoteLines.RawMaterial");
			else
				document = prepareSample();

			if (viewData != null)
				data.DocumentName = viewData.DocumentName;
			// When no template is passed, the template configured on the document control is used.
			if (template == null)
				template = control.Template;
			data.TemplateStream = template.FileStream;
			data.Type = template.Type;

			// A note whose status is S and whose id is X is shown as "*S X*", with S in upper
			// case, so that unfinished notes stand out on the output.
			if (document.Status != MaterialIssueNoteStatus.Processed)
				document.DocumentId = string.Format("*{0} {1}*", document.Status.ToString().ToUpperInvariant(), document.DocumentId);

			//Fill data according to document type
			switch (template.Type)
			{
				// Template types other than these two leave the data with no datasets.
				case TemplateType.MSReporting:
					prepareForMSReporting(data, document, viewData);
					break;
				case TemplateType.Docx:
					prepareForDocx(data, document, viewData);
					break;
			}

			return data;
		}

		private void prepareForMSReporting(DocumentGenerationData data, MaterialIssueNote document, DocumentViewData viewData = null)
		{
			// Lines are passed in their stored order here, unlike the Docx path.
			data.Data.Add(new Tuple<string, object>("DataSet1", new List<object> { document }));
			data.Data.Add(new Tuple<string, object>("DataSet2", document.MaterialIssueNoteLines));
			data.Data.Add(new Tuple<string, object>("DataSet3", new List<object> { Company }));
		}

		private void prepareForDocx(DocumentGenerationData data, MaterialIssueNote document, DocumentViewData viewData = null)
		{
			data.Data.Add(new Tuple<string, object>("MaterialIssueNote", new List<object> { document }));
			// Docx lines are sorted by Order so that the table rows follow the intended sequence.
			data.Data.Add(new Tuple<string, object>("Lines", document.MaterialIssueNoteLines.OrderBy(x => x.Order).ToList()));
			data.Data.Add(new Tuple<string, object>("Company", new List<object> { Company }));
		}

		private MaterialIssueNote prepareSample()
		{
			var document = new MaterialIssueNote();
			var control = getDocumentControl("MaterialIssueNote");
			// The format receives the next serial and the current time as {0} and {1}, which shows
			// the id the next note would get.
			document.Document.DocumentId = string.Format(control.DocumentIdFormat, control.Serial + 1, DateTime.Now);

			document.WOID = "[Work Order ID]";

			// The sample lines carry fixed placeholder quantities and materials so that a template
			// can be previewed without real data.
			var materialIssueNoteLine1 = new MaterialIssueNoteLine
			{
				No = 1,
				ItemCode = "PART01",
				Name = "Part 01",
				Unit = "PCS",
				QuantityRequired = 600,
				QuantityBalance = 300,
				Quantity = 150,
				RawMaterial = new Product { Name = "Raw Material 02" }
			};
			var materialIssueNoteLine2 = new MaterialIssueNoteLine
			{
				No = 2,
				ItemCode = "PART02",
				Name = "Part 02",
				Unit = "KG",
				QuantityRequired = 1800,
				QuantityBalance = 300,
				Quantity = 100,
				RawMaterial = new Product { Name = "Raw Material 01" }
			};

			document.MaterialIssueNoteLines.Add(materialIssueNoteLine1);
			document.MaterialIssueNoteLines.Add(materialIssueNoteLine2);

			document.Document.Remark = "[Document Remark]";

			return document;
		}
	}
}

#pragma warning restore 1591
