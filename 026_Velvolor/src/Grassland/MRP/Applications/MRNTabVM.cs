/*
 * Backs the contextual ribbon tab for one material return note, held in the inherited Model. The
 * constructor builds two action groups: View, holding Print and View, and Operation, holding
 * Process and Cancel. Each action is bound to a DelegateCommand that is created once and cached in
 * a field. Print raises a document interaction and View navigates to MRNV by id. Process calls the
 * note service and then publishes a refresh event. Cancel marks the note canceled and saves it.
 * The Process and Cancel buttons are enabled only when the user holds the matching rule and the
 * note's status allows it.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Grassland.MRP.Applications
{
    public class MRNTabVM : GrasslandMenuVM<MaterialReturnNote>
    {
        /// <summary>
        /// This is filled by Unity property injection after construction, so it is not yet set
        /// while the constructor runs; only process uses it.
        /// </summary>
        [Dependency]
        public IMaterialReturnNoteService MaterialReturnNoteService { get; set; }

        public List<TabActionGroup> ActionGroups { get; set; }

        private DelegateCommand printCommand;
        private DelegateCommand viewCommand;
        private DelegateCommand processCommand;
        private DelegateCommand cancelCommand;

        public MRNTabVM() : base(true)
        {
            // Reading PrintCommand and the other command properties here creates the commands
            // during construction. The lazy getters then return these same instances to anything
            // that binds later.
            ActionGroups = new List<TabActionGroup>()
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
                            Command = PrintCommand
                        },
                        new TabAction()
                        {
                            Name = "View",
                            LargeImage = "/Grassland.Infrastructure;component/Images/32x32/column_one.png",
                            Command = ViewCommand
                        }
                    }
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
                            Command = ProcessCommand
                        },
                        new TabAction()
                        {
                            Name = "Cancel",
                            LargeImage = "/Grassland.Infrastructure;component/Images/cross.png",
                            Command = CancelCommand
                        }
                    }
                }
            };
        }

        public ICommand PrintCommand
        {
            get
            {
                // No canExecute delegate is given, so Print is always enabled. With no Model,
                // print returns without doing anything.
                return printCommand ?? (printCommand = new DelegateCommand(print));
            }
        }

        private void print()
        {
            if (this.Model == null)
                return;
            var notification = new InteractionDocument();
            // "MaterialReturnNote" is the same key that MRPDocumentManager.PrepareDataForTemplate
            // switches on to pick MaterialReturnNoteDocumentGenerator.
            notification.Parameters.DocumentType = "MaterialReturnNote" as String;
            notification.Parameters.Data.Id = this.Model.Id;
            notification.Parameters.DocumentName = this.Model.Document.DocumentId as String;
            notification.TemplateEnabled = true;
            InteractionService.Raise(notification);
        }

        public ICommand ViewCommand
        {
            get
            {
                return viewCommand ?? (viewCommand = new DelegateCommand(view, canView));
            }
        }

        private void view()
        {
            if (Model is not null)
            {
                var query = new UriQuery();
                // The note is identified to MRNV only by its Id, sent as text under the "id" query
                // key.
                query.Add("id", Model.Id.ToString());
                NavigationService.RequestNavigateAction(typeof(MRNV), query);
            }
        }

        private bool canView()
        {
            // Always true, so View stays enabled even when no note is selected; view checks Model
            // for null itself.
            return true;
        }

        public ICommand ProcessCommand
        {
            get
            {
                return processCommand ?? (processCommand = new DelegateCommand(process, canProcess));
            }
        }

        private void process()
        {
            // The service call comes first, so subscribers to the refresh event reload after the
            // note is processed. This method does not change Model's own Status.
            MaterialReturnNoteService.MaterialReturnNoteProcessed(Model.Id);
            EventService.GetEvent<RefreshEvent<MaterialReturnNote>>().Publish(Model);
        }

        /// <summary>
        /// Needs the Process rule, and a processed or canceled note cannot be processed; Model
        /// must be set or this throws.
        /// </summary>
        private bool canProcess()
        {
            // Authorization is tested before Model is read. An unauthorized user therefore gets
            // false without Model being dereferenced.
            if (!SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.MaterialReturnNote.Process)))
            {
                return false;
            }
            return Model.Status != MaterialReturnNoteStatus.Processed && Model.Status != MaterialReturnNoteStatus.Canceled;
        }

        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new DelegateCommand(cancel, canCancel));
            }
        }

        private void cancel()
        {
            // Only the in-memory status changes here, and the inherited SaveOperation is what
            // persists it.
            this.Model.Status = MaterialReturnNoteStatus.Canceled;
            this.SaveOperation();
        }

        private bool canCancel()
        {
            if (!SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.MaterialReturnNote.Cancel)))
            {
                return false;
            }

            // Only Canceled is excluded here, unlike canProcess. For example, a note whose Status
            // is Processed still passes, so Cancel stays enabled after processing. Model must be
            // non-null when the user is authorized.
            return Model.Status != MaterialReturnNoteStatus.Canceled;
        }
    }
}
