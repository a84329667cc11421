/*
 * Builds the data that a stock-transfer print template is filled with. PrepareDataForTemplate
 * picks the transfer to print: the preview model, a transfer loaded by id, or a built-in sample.
 * It then sets the template, adds serial numbers to the line descriptions and marks the number
 * with the status. Last, it passes control by template type to a method that adds named datasets
 * holding the transfer, its lines and Company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grassland.Domain;
using System.IO;
using System.Collections;
using GarbeZo.Common;
using Grassland.Foundation;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Microsoft.Practices.Unity;

namespace GarbeZo.Common.DocumentGeneration
{
	public class StockTransferDocumentGenerator : DocumentGenerator<StockTransfer>
	{
		public override DocumentGenerationData PrepareDataForTemplate(StockTransfer document = null, DocumentTemplate template = null, DocumentViewData viewData = null)
		{
			DocumentGenerationData _Data = new DocumentGenerationData();
			var _DocControl = getDocumentControl("StockTransfer");
			// A preview takes priority even when an Id is also present; a missing viewData falls
			// through to the sample transfer.
			if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("IsPreview"))
			{
				document = (StockTransfer)viewData.Data.Model;
			}
			else if (viewData != null && ((IDictionary<string, object>)viewData.Data).ContainsKey("Id") && viewData.Data.Id != null)
			{
				var _StockTransferService = Container.Resolve<IServiceBase<StockTransfer>>();
				// The lines and both stores are loaded with the transfer because the templates
				// print them.
				document = _StockTransferService.GetItem((string)viewData.Data.Id.ToString(),new string[] { "StockTransferLines", "SourceStore", "DestinationStore" });
			}			
			else
			{
				document = PrepareSampleStockTransfer();
			}

			if(viewData != null)
			{
				_Data.DocumentName = viewData.DocumentName;
			}
			// Without an explicit template, the one configured on the "StockTransfer" document
			// control is used.
			if(template == null)
			{
				template = _DocControl.Template;
			}

			_Data.TemplateStream = template.FileStream;
			_Data.Type = template.Type;
			
			// This changes the line objects themselves, so the serials appear in both output
			// formats, one per line under the description.
			document.StockTransferLines.ToList().ForEach(x =>
			{
				var _Serials = x.Dynamic.GetProperty<List<string>>("Serials");
				if (_Serials != null && _Serials.Count > 0)
				{
					x.Description = x.Description + System.Environment.NewLine + string.Join(System.Environment.NewLine,_Serials.ToArray());
				}
			});

			// Any status other than TransferedIn is stamped onto the printed number, so a draft cannot
			// pass as final.
			if (document.Status != StockTransferStatus.TransferedIn)
			{
				// For example, status Pending and number ST-7 become "*PENDING ST-7*".
				document.DocumentId = String.Format("*{0} {1}*", document.Status.ToString().ToUpperInvariant(), document.DocumentId);
			}

			// For any other template type, no datasets are added and only the stream, type and
			// name are returned.
			switch (template.Type)
			{
				case TemplateType.MSReporting:
					{
						PrepareForMSReporting(_Data, document, viewData);
						break;
					}

				case TemplateType.Docx:
					{
						PrepareForDocx(_Data, document, viewData);
						break;
					}
			}
			return _Data;
		}

		private void PrepareForMSReporting(DocumentGenerationData data,StockTransfer document, DocumentViewData viewData = null)
		{
			var _SummaryProcessor = Container.Resolve<ReportSummaryProcessor>();
			data.Data.Add(new Tuple<string, object>("DataSet1", new List<object> { document }));
			data.Data.Add(new Tuple<string, object>("DataSet2", document.StockTransferLines));
			data.Data.Add(new Tuple<string, object>("DataSet3", new List<object> { Company }));
		}

		private void PrepareForDocx(DocumentGenerationData data, StockTransfer document, DocumentViewData viewData = null)
		{
			var _SummaryProcessor = Container.Resolve<ReportSummaryProcessor>();
			data.Data.Add(new Tuple<string, object>("StockTransfer", new List<object> { document }));
			// Only the Docx output sorts lines by Order; the reporting path passes them in stored
			// order.
			data.Data.Add(new Tuple<string, object>("Lines", document.StockTransferLines.OrderBy(x => x.Order).ToList()));
			data.Data.Add(new Tuple<string, object>("Company", new List<object> { Company }));
		}

		StockTransfer PrepareSampleStockTransfer()
		{
			var _SampleStockTransfer = new StockTransfer();
			var _DocControl = getDocumentControl("StockTransfer");
			// Format argument {0} is the serial after the control's current one, and {1} is the
			// current time.
			_SampleStockTransfer.Document.DocumentId = string.Format(_DocControl.DocumentIdFormat, _DocControl.Serial + 1, DateTime.Now);
			_SampleStockTransfer.DestinationStore = new Store { Name = "[Destination Store]" };
			_SampleStockTransfer.SourceStore = new Store { Name = "[Source Store]" };
			var _Line = new StockTransferLine() { No = 1, Item = "Item 0123", Description = "Description 123", UnitValue = 123.0m, Unit = "PCS", Quantity = 17 };
			_SampleStockTransfer.StockTransferLines.Add(_Line);
			return _SampleStockTransfer;
		}
	}
}
