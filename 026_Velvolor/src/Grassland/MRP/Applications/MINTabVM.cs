/*
 * Backs the ribbon tab for one material issue note, held in Model, with two action groups: View
 * holds Print and View, and Operation holds Process and Cancel. Each button is bound to a command
 * that is built on first access and reused after that. Process goes through
 * MaterialIssueNoteService and then publishes a refresh event, while Cancel changes Model.Status
 * and persists it through SaveOperation. Print raises a document interaction, and View navigates
 * to MINV with the note's id. Process and Cancel are enabled only when the security guard
 * authorizes them and the note's status still allows them.
 */
namespace Grassland.MRP.Applications
{
    using Grassland.Applications;
    using Grassland.Enterprise.Domain;
    using Grassland.Foundation;
    using Grassland.Infrastructure;
    using Grassland.Infrastructure.Event;
    using Grassland.MRP.Common;
    using System.Collections.Generic;
    using System.Windows.Input;

    public class MINTabVM : GrasslandMenuVM<MaterialIssueNote>
    {
        /// <summary>
        /// Each command field stays null until its property getter first runs. From then on the
        /// getter returns the same instance.
        /// </summary>
        private DelegateCommand processCommand;
        private DelegateCommand printCommand;
        private DelegateCommand viewCommand;
        private DelegateCommand cancelCommand;

        /// <summary>
        /// Set through property injection rather than by the constructor, so process can use it
        /// only after injection has run.
        /// </summary>
        [Dependency]
        public IMaterialIssueNoteService MaterialIssueNoteService { get; set; }

        public List<TabActionGroup> ActionGroups { get; set; }
        public MINTabVM()
            : base(true)
        {
            // Reading PrintCommand and the other command properties here is what creates the
            // command instances. The buttons and any later reads of those properties therefore
            // share one object per command.
            this.ActionGroups = new List<TabActionGroup>
            {
                new TabActionGroup
                {
                    Header="View",
                    Actions=new List<TabAction>
                    {
                        new TabAction
                        {
                            Name="Print",
                            LargeImage="/Grassland.Infrastructure;component/Images/printer.png",
                            Command=PrintCommand
                        },
                        new TabAction
                        {
                            Name="View",
                            LargeImage="/Grassland.Infrastructure;component/Images/32x32/column_one.png",
                            Command=ViewCommand
                        }
                    }
                },
                new TabActionGroup
                {
                    Header="Operation",
                    Actions=new List<TabAction>
                    {
                        new TabAction
                        {
                            Name="Process",
                            LargeImage="/Grassland.Infrastructure;component/Images/document_mark_as_final.png",
                            Command=ProcessCommand
                        },
                        new TabAction
                        {
                            Name="Cancel",
                            LargeImage="/Grassland.Infrastructure;component/Images/cross.png",
                            Command=CancelCommand
                        }
                    }
                }
            };
        }

        public ICommand ProcessCommand
        {
            get
            {
                return processCommand ?? (processCommand = new DelegateCommand(process, canProcess));
            }
        }

        /// <summary>
        /// The refresh event is published after the service call, passing the current Model, so its
        /// subscribers react once processing has been requested.
        /// </summary>
        private void process()
        {
            this.MaterialIssueNoteService.MaterialIssueNoteProcessed(this.Model.Id);
            this.EventService.GetEvent<RefreshEvent<MaterialIssueNote>>().Publish(this.Model);
        }

        /// <summary>
        /// Processing needs the Process rule first. For example, an authorized user with a
        /// Processed note gets false here, but canCancel still returns true.
        /// </summary>
        private bool canProcess()
        {
            if (!this.SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.MaterialIssueNote.Process)))
                return false;
            // Processed and Canceled notes are blocked.
            return !(this.Model.Status == MaterialIssueNoteStatus.Processed || this.Model.Status == MaterialIssueNoteStatus.Canceled);
        }

        public ICommand PrintCommand
        {
            get
            {
                return printCommand ?? (printCommand = new DelegateCommand(print));
            }
        }

        /// <summary>
        /// Returns silently when no note is loaded. Otherwise it builds an InteractionDocument
        /// keyed by the "MaterialIssueNote" type and the note's Id, titled with the linked
        /// document's DocumentId and with a template enabled. It then raises it through
        /// InteractionService.
        /// </summary>
        private void print()
        {
            if (this.Model == null)
                return;
            InteractionDocument notification = new InteractionDocument();
            notification.Parameters.DocumentType = "MaterialIssueNote";
            notification.Parameters.Data.Id = this.Model.Id;
            notification.Parameters.DocumentName = this.Model.Document.DocumentId;
            notification.TemplateEnabled = true;
            this.InteractionService.Raise(notification);
        }

        public ICommand ViewCommand
        {
            get
            {
                return viewCommand ?? (viewCommand = new DelegateCommand(view, canView));
            }
        }

        /// <summary>
        /// Passes the id as an "id" query parameter to MINV, the same key the list uses when it
        /// opens this tab.
        /// </summary>
        private void view()
        {
            if (this.Model != null)
            {
                var parameters = new Microsoft.Practices.Prism.UriQuery();
                parameters.Add("id", this.Model.Id.ToString());
                this.NavigationService.RequestNavigateAction(typeof(MINV), parameters);
            }
        }

        /// <summary>
        /// View is always enabled, so view itself has to guard against a null Model.
        /// </summary>
        private bool canView()
        {
            return true;
        }

        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new DelegateCommand(cancel, canCancel));
            }
        }

        /// <summary>
        /// The status change is made on the in-memory Model first, and SaveOperation is what
        /// persists it.
        /// </summary>
        private void cancel()
        {
            this.Model.Status= MaterialIssueNoteStatus.Canceled;
            this.SaveOperation();
        }

        /// <summary>
        /// Only an already Canceled note is blocked here, so a Processed note can still be
        /// cancelled if the Cancel rule is authorized.
        /// </summary>
        private bool canCancel()
        {
            if (!this.SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.MaterialIssueNote.Cancel)))
                return false;
            return !(this.Model.Status == MaterialIssueNoteStatus.Canceled);
        }
    }
}
