/*
 * Drives the ribbon tab for one indirect material issue note, held in Model by the GrasslandMenuVM
 * base. The constructor groups four commands into View and Operation action groups. Process sends
 * the note's Id to the injected service and publishes a refresh event. Cancel changes the status
 * and saves through the base. Print raises a document request, and View navigates to the detail
 * view by Id. Authorization rules gate Process and Cancel through their can-execute checks.
 */
using System.Collections.Generic;

using Grassland.Business;
using Grassland.Domain;
using GarbeZo.Common;
using Grassland.Foundation;

using ObsaLin.Common;

using Grassland.Applications;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using System.Windows.Input;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Events;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Grassland.MRP.Common;

namespace Grassland.MRP.Applications
{
    public class IMINTabVM : GrasslandMenuVM<IndirectMaterialIssueNote>
    {
        #region services

        /// <summary>
        /// Unity sets this by property injection after the constructor runs, so only the command
        /// handlers read it, never construction.
        /// </summary>
        [Dependency]
        public IIndirectMaterialIssueNoteService IndirectMaterialIssueNoteService { get; set; }

        #endregion

        #region tab

        /// <summary>
        /// Each group gives a header and its actions in display order; each action pairs a label
        /// and image resource path with one of this class's commands.
        /// </summary>
        public List<TabActionGroup> ActionGroups { get; set; }

        #endregion

        #region constructor
        
        public IMINTabVM()
            : base(true)
        {
            // Reading the four command properties here runs their lazy getters, so the action list
            // and any later bindings share one command object per operation.
            this.ActionGroups = new List<TabActionGroup>()
            {
                new TabActionGroup()
                {
                    Header = "View",
                    Actions = new List<TabAction>()
                    {
                        new TabAction()
                        {
                            Name = "Print",
                            LargeImage = "/Grassland.Infrastructure;component/Images/printer.png",
                            Command = this.PrintCommand,
                        },
                        new TabAction()
                        {
                            Name = "View",
                            LargeImage = "/Grassland.Infrastructure;component/Images/32x32/column_one.png",
                            Command = this.ViewCommand,
                        },
                    },
                },
                new TabActionGroup()
                {
                    Header = "Operation",
                    Actions = new List<TabAction>()
                    {
                        new TabAction()
                        {
                            Name = "Process",
                            LargeImage = "/Grassland.Infrastructure;component/Images/document_mark_as_final.png",
                            Command = this.ProcessCommand,
                        },
                        new TabAction()
                        {
                            Name = "Cancel",
                            LargeImage = "/Grassland.Infrastructure;component/Images/cross.png",
                            Command = this.CancelCommand,
                        },
                    },
                },
            };
        }
        #endregion

        #region operations

        #region process

        private DelegateCommand processCommand;
        public ICommand ProcessCommand
        {
            get
            {
                if (this.processCommand == null)
                    this.processCommand = new DelegateCommand(this.process, this.canProcess);
                return this.processCommand;
            }
        }
        /// <summary>
        /// Runs when canProcess returns true, which rules out a null Model. The refresh event is
        /// published after the service call, so its subscribers act on a note the service has
        /// already handled.
        /// </summary>
        private void process()
        {
            this.IndirectMaterialIssueNoteService.IndirectMaterialIssueNoteProcessed(this.Model.Id);

            this.EventService.GetEvent<RefreshEvent<IndirectMaterialIssueNote>>().Publish(this.Model);
        }
        private bool canProcess()
        {
            // Authorization is checked first, so an unauthorized user gets false even when no note
            // is loaded.
            if (!this.SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.IndirectMaterialIssueNote.Process)))
            {
                return false;
            }

            if (this.Model == null)
                return false;

            // The processed and cancelled statuses block this. Every other status passes.
            if (this.Model.Status == IndirectMaterialIssueNoteStatus.Processed || this.Model.Status == IndirectMaterialIssueNoteStatus.Canceled)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region print
        
        private DelegateCommand printCommand;
        public ICommand PrintCommand
        {
            get
            {
                if (this.printCommand == null)
                    this.printCommand = new DelegateCommand(this.print);
                return this.printCommand;
            }
        }

        /// <summary>
        /// There is no can-execute delegate, so the command stays enabled and the null check covers
        /// an empty tab. The request carries the type name "IndirectMaterialIssueNote", the note's
        /// Id, and its document identifier as the display name, with TemplateEnabled set.
        /// </summary>
        private void print()
        {
            if (this.Model == null)
                return;
            InteractionDocument document = new InteractionDocument();
            document.Parameters.DocumentType = typeof(IndirectMaterialIssueNote).Name;
            document.Parameters.Data.Id = this.Model.Id;
            document.Parameters.DocumentName = this.Model.Document.DocumentId;
            document.TemplateEnabled = true;
            this.InteractionService.Raise(document);
        }
        #endregion

        #region view
        private DelegateCommand viewCommand;
        public ICommand ViewCommand
        {
            get
            {
                if (this.viewCommand == null)
                    this.viewCommand = new DelegateCommand(this.view, this.canView);
                return this.viewCommand;
            }
        }

        /// <summary>
        /// Builds a query with one id entry (Id 42 becomes id=42) and opens the IMINV detail view
        /// with it; with no note loaded nothing happens.
        /// </summary>
        private void view()
        {
            if (this.Model != null)
            {
                var query = new UriQuery();
                query.Add("id", this.Model.Id.ToString());
                this.NavigationService.RequestNavigateAction(typeof(IMINV), query);
            }
        }

        /// <summary>
        /// Always true, so View stays enabled; view itself ignores a missing note.
        /// </summary>
        private bool canView()
        {
            return true;
        }

        #endregion view

        #region delete
        private DelegateCommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                    this.cancelCommand = new DelegateCommand(this.cancel, this.canCancel);
                return this.cancelCommand;
            }
        }
        /// <summary>
        /// The null check is needed because canCancel checks only authorization and not Model; the
        /// status change is persisted by the base SaveOperation.
        /// </summary>
        private void cancel()
        {
            if (this.Model == null)
                return;
            this.Model.Status = IndirectMaterialIssueNoteStatus.Cancelled;
            this.SaveOperation();
        }
        private bool canCancel()
        {
            // The note's current status plays no part in whether Cancel is enabled.
            if (!this.SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.IndirectMaterialIssueNote.Cancel)))
            {
                return false;
            }

            return true;
        }
        #endregion delete
        #endregion
    }
}
