/*
 * Ribbon actions for a goods received note: printing with or without a chosen template,
 * cancelling, and running the goods-receive stock step. The constructor reads two configuration
 * flags. One decides whether split buttons stay on; the other feeds ShowReceivedProcess. Each
 * action works on the current Model, and Cancel and ReceivedProcess are paired with private checks
 * on its status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Applications;
using Grassland.Domain;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain.DTO;
using Microsoft.Practices.Prism.Events;

using Grassland.Enterprise.Common;

namespace GarbeZo.Applications
{
    [RibbonContextual("Goods Received Note", "Salmon")]
    public class GoodsReceivedNoteActionV : ActionV
    {
    }

    [AutoCommands]
    public class GoodsReceivedNoteActionVM : ActionVM<GoodsReceivedNote>
    {
        public GoodsReceivedNoteActionVM(IConfigurationManager configurationManager)
        {
            if (!configurationManager.Set<EnterpriseConfiguration>().Get<bool>(x => x.Template.TemplateSelection))
            {
                // With template selection off, every action in every group that has Split set
                // loses it, so Print shows no template list.
                this.ActionGroups.ForEach(x => x.Actions.Where(y => y.Split).ToList().ForEach(y => y.Split = false));
            }

            this.EnableReceivedProcess = configurationManager.Set<ERPConfiguration>().Get<bool>(x => x.GoodsReceiving.EnableReceivedProcess);
        }
        public bool EnableReceivedProcess { get; set; }

        [Dependency]
        public IServiceBase<StockProcessDTO> StockProcessDTOs { get; set; }

        [AutoCommand, GrasslandActionTab("Print", GroupName = "View",  Icon = "Print", Color = "DarkGray", SplitOptions = "PrintTemplates")]
        private void Print()
        {
            DocumentViewData dvdata = new DocumentViewData();
            // Opens the note's document by Id and document number with no template; SplitPrint
            // builds the same data plus a template.
            dvdata.Data.Id = Model.Id;
            dvdata.DocumentName = Model.Document.DocumentId;
            NavigationService.RequestDocument(typeof(GoodsReceivedNote), dvdata);
        }

        [AutoCommand, GrasslandActionTab("Cancel", GroupName = "Operation", Icon = "Times", Color = "#ea5238")]
        private void Cancel()
        {
            // The status change is made on the model first, so SaveOperation stores the note
            // already marked Cancelled.
            Model.Status = GoodsReceivedNoteStatus.Cancelled;
            this.SaveOperation();
        }
        private bool canCancel()
        {
            // False only once the note is Cancelled; every other status allows cancelling.
            return Model.Status != GoodsReceivedNoteStatus.Cancelled;
        }

        [GrasslandActionTab("ReceivedProcess", GroupName = "Operation", Icon = "Truck", Color = "DarkKhaki")]
        [AutoCommand]
        private void ReceivedProcess()
        {
            // Asks the stock process service to run a GoodsReceive process against this note's Id.
            StockProcessDTOs.Submit(new StockProcessDTO() { Type = StockProcessType.GoodsReceive, StockDocumentId = Model.Id });
            // The refresh event is published with a null payload after submitting, for any
            // listener on goods received notes to reload.
            EventService.GetEvent<Grassland.Infrastructure.Event.RefreshEvent<GoodsReceivedNote>>().Publish(null);
        }
        public bool ShowReceivedProcess
        {
            get
            {
                // Mirrors the configuration flag read once in the constructor; later configuration
                // changes are not picked up.
                return EnableReceivedProcess;
            }
        }
        /// <summary>
        /// Every status other than Received allows the step.
        /// </summary>
        private bool canReceivedProcess()
        {
            return Model.Status != GoodsReceivedNoteStatus.Received;
        }

        [Dependency]
        public IServiceBase<DocumentTemplate> DocumentTemplates { get; set; }

        List<DocumentTemplate> printTemplates = null;

        public List<DocumentTemplate> PrintTemplates
        {
            get
            {
                // Templates are loaded on first read and then cached for the life of this view
                // model, so templates added later are not listed.
                if (printTemplates == null)
                {
                    printTemplates = DocumentTemplates.GetCollection("it.DocumentType = 'GoodsReceivedNote'").ToList();
                }
                return printTemplates;
            }
        }

        [AutoCommand]
        private void SplitPrint(DocumentTemplate documentTemplate)
        {
            // The passed template is replaced by a fresh copy fetched by its Id; this fetch runs
            // even when Model is null, and then nothing is opened.
            documentTemplate = DocumentTemplates.GetItem(documentTemplate.Id.ToString());
            if (Model != null)
            {
                DocumentViewData dvdata = new DocumentViewData();
                dvdata.Data.Id = Model.Id;
                dvdata.DocumentName = Model.Document.DocumentId;
                dvdata.Data.Template = documentTemplate;
                NavigationService.RequestDocument(typeof(GoodsReceivedNote), dvdata);
            }
        }
    }
}
