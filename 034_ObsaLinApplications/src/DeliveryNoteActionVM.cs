/*
 * Action view model for a single delivery note that offers print, print-with-template, delivered
 * and cancel commands, several of which depend on Model.Status. The constructor reads two
 * configuration flags. One decides whether split actions stay split; the other is exposed through
 * ShowDeliveredProcess. The shown model is kept current through RefreshEvent<DeliveryNote>. Cancel
 * publishes that same event, so every subscriber reloads after a confirmed cancel.
 * DeliveredProcess changes the status, submits a stock process DTO and then calls SaveOperation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using Grassland.Enterprise.Domain.DTO;
using Grassland.Foundation;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Unity;

namespace ObsaLin.Applications
{
	[AutoCommands]
	public class DeliveryNoteActionVM : ActionVM<DeliveryNote>
	{
		private List<DocumentTemplate> printTemplates;

		[Dependency]
		public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }

		[Dependency]
		public IServiceBase<StockProcessDTO> StockProcessDTOs { get; set; }

		/// <summary>
		/// 订单发货和出库处理开启判断
		/// </summary>
		public bool EnableDeliveredProcess { get; set; }

		public DeliveryNoteActionVM(IConfigurationManager configurationManager, IEventAggregator eventService)
		{
			// Reloads the model from the service whenever any screen publishes a refresh for the
			// delivery note shown here, so status-based command checks see current data.
			eventService.GetEvent<RefreshEvent<DeliveryNote>>().Subscribe(deliveryNoteRefreshed);

			// When template selection is off in the enterprise configuration, every action whose
			// Split flag is set has it cleared. This includes Print, the only action here declared
			// with SplitOptions.
			if (!configurationManager.Set<EnterpriseConfiguration>().Get(x => x.Template.TemplateSelection))
			{
				ActionGroups.ForEach(x =>
				{
					x.Actions.Where(y => y.Split).ToList().ForEach(y =>
					{
						y.Split = false;
					});
				});
			}

			// Read once at construction, so ShowDeliveredProcess does not see later configuration
			// changes.
			EnableDeliveredProcess = configurationManager.Set<ObsaLin.Common.CRMConfiguration>()
												.Get(x => x.Delivering.EnableDeliveredProcess);
		}

		private void deliveryNoteRefreshed(DeliveryNote item)
		{
			// Refreshes for other notes are ignored, as are refreshes that arrive when nothing is
			// loaded. Ids are compared with Equals, so boxed values compare by value.
			if (Model == null || item == null || !Equals(Model.Id, item.Id))
				return;
			// Cancel below publishes this event with its own Model, so a confirmed cancel also
			// reloads the model in this instance.
			Model = Service.GetItem(item.Id.ToString());
		}

		[AutoCommand]
		[GrasslandActionTab("Print", GroupName = "View", Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates")]
		private void Print()
		{
			var data = new DocumentViewData();
			data.Data.Id = Model.Id;
			data.DocumentName = Model.Document.DocumentId;
			NavigationService.RequestDocument(typeof(DeliveryNote), data);
		}

		public List<DocumentTemplate> PrintTemplates
		{
			get
			{
				// Loaded on first access and cached for the lifetime of this instance, so
				// templates added later are not listed until a new view model is created.
				return printTemplates ?? (printTemplates = DocumentTemplates
									   .GetCollection("it.DocumentType = 'DeliveryNote'")
									   .ToList());
			}
		}

		/// <summary>
		/// 打印销售发货模板
		/// </summary>
		/// <param name="documentTemplate">销售发货模板实例</param>
		[AutoCommand]
		private void SplitPrint(DocumentTemplate documentTemplate)
		{
			// The chosen item is fetched again by Id, so the print request carries the template as
			// the service returns it rather than the list copy.
			documentTemplate = DocumentTemplates.GetItem(documentTemplate.Id.ToString());
			if (Model != null)
			{
				var data = new DocumentViewData();
				data.Data.Id = Model.Id;
				data.DocumentName = Model.Document.DocumentId;
				data.Data.Template = documentTemplate;
				NavigationService.RequestDocument(typeof(DeliveryNote), data);
			}
		}

		/// <summary>
		/// 销售发货单发货处理
		/// </summary>
		[AutoCommand]
		[GrasslandActionTab("DeliveredProcess", GroupName = "Operation", Icon = "Truck", Color = "DarkKhaki",ActionName = "Delivered")]
		private void DeliveredProcess()
		{
			// The status is changed on Model before the stock process DTO is submitted, and
			// SaveOperation runs last.
			Model.Status = DeliveryNoteStatus.Delivered;
			StockProcessDTOs.Submit(new StockProcessDTO
			{
				Type = StockProcessType.Delivered,
				StockDocumentId = Model.Id
			});


			SaveOperation();
		}

		public bool ShowDeliveredProcess
		{
			get
			{
				return EnableDeliveredProcess;
			}
		}

		/// <summary>
		/// Returns false once the note is Delivered or Cancelled and true for any other status.
		/// </summary>
		private bool canDeliveredProcess()
		{
			return Model.Status != DeliveryNoteStatus.Delivered &&
				   Model.Status != DeliveryNoteStatus.Cancelled;
		}

		/// <summary>
		/// 取消销售发货单
		/// </summary>
		[AutoCommand]
		[GrasslandActionTab("Cancel", GroupName = "Operation", Icon = "Times", Color = "#ea5238")]
		private void Cancel()
		{
			InteractionService.Raise(new Confirmation
				 {
					 Title = "Cancel Confirmation",
					 Content = string.Format("Are you sure you want to cancel {0}?", ItemIdentifier(Model))
				 }, new Action<Notification>(cf =>
					 {
						 // Nothing changes unless the user confirms. The status is submitted
						 // before the refresh is published, so subscribers that reload by Id see
						 // Cancelled.
						 if ((cf as Confirmation).Confirmed)
						 {
							 Model.Status = DeliveryNoteStatus.Cancelled;
							 Service.Submit(Model);
							 EventService.GetEvent<RefreshEvent<DeliveryNote>>().Publish(Model);

							 var message = Model.Convert(DeliveryNoteStatus.Cancelled);
							 InteractionService.Success(message.Content.ToString(), message.Title);
						 }
					 }));
		}

		bool canCancel()
		{
			return Model.Status != DeliveryNoteStatus.Cancelled;
		}
	}
}
