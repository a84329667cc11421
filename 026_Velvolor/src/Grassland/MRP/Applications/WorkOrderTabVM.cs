/*
 * Ribbon tab view model for work orders: the constructor arranges five commands into View and
 * Operation action groups for the tab to show. Each command is built once on first access and then
 * reused. The execute methods act on the current Model: they raise a document interaction,
 * navigate to a detail or edit view with the order id in the query, or set a final status and call
 * SaveOperation. Cancel and Close are enabled only by authorization rules and the order's current
 * status.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.MRP.Applications;
using Grassland.MRP.Common;
using Microsoft.Practices.Prism;
using System.Collections.Generic;
using System.Windows.Input;



namespace Grassland.MRP.Applications
{
    public class WorkOrderTabVM : GrasslandMenuVM<WorkOrder>
    {
        /// <summary>
        /// Groups are shown in list order; each TabAction pairs a label and a large image resource
        /// path with the command it invokes.
        /// </summary>
        public List<TabActionGroup> ActionGroups
        {
            get;
            set;
        }

        public WorkOrderTabVM()
            : base(true)
        {
           

            // Reading the command properties here creates the command instances, so the tab
            // actions and any later property reads share the same objects.
            ActionGroups = new List<TabActionGroup>
            {
                new TabActionGroup {
                    Header = "View",
                    Actions = new List<TabAction>
                    {
                        new TabAction {
                            Name = "Print",
                            LargeImage = "/Grassland.Infrastructure;component/Images/printer.png",
                            Command = PrintCommand
                        },
                        new TabAction {
                            Name = "View",
                            LargeImage = "/Grassland.Infrastructure;component/Images/32x32/column_one.png",
                            Command = ViewCommand
                        },
                    }
                },
                
                new TabActionGroup {
                    Header = "Operation",
                    Actions = new List<TabAction> {
                        new TabAction {
                            Name = "Edit",
                            LargeImage = "/Grassland.Infrastructure;component/Images/pencil.png",
                            Command = EditCommand
                        },
                        new TabAction {
                            Name = "Close",
                            LargeImage = "/Grassland.Infrastructure;component/Images/document_mark_as_final.png",
                             Command = CloseCommand
                        },
                        new TabAction {
                            Name = "Cancel",
                            LargeImage = "/Grassland.Infrastructure;component/Images/cross.png",
                             Command = CancelCommand
                        }
                    }
                }
        
                    
  
            };

        }
        private DelegateCommand printCommand;
        public ICommand PrintCommand
        {
            get
            {
                // The command is created on first access and cached in the backing field, so every
                // caller gets the same instance.
                return printCommand
                    ?? (printCommand = new DelegateCommand(print));
            }
        }

        private void print()
        {
            // With no selected order there is nothing to describe, so the command does nothing.
            if (Model == null)
                return;
            // The interaction carries the document type, the order id and the order's document
            // number, with templates enabled. Handling is left to InteractionService once the
            // interaction is raised.
            InteractionDocument e = new InteractionDocument();
            e.Parameters.DocumentType = "WorkOrder";
            e.Parameters.Data.Id = Model.Id;
            e.Parameters.DocumentName = Model.Document.DocumentId;
            e.TemplateEnabled = true;
            InteractionService.Raise(e);
        }

        private DelegateCommand viewCommand;
        public ICommand ViewCommand
        {
            get
            {
                return viewCommand
                    ?? (viewCommand = new DelegateCommand(view, canView));
            }
        }

        private void view()
        {
            if (Model != null)
            {
                UriQuery query = new UriQuery();
                // The id is passed as a string query parameter, for example id=42, so the target
                // view can load that order.
                query.Add("id", Model.Id.ToString());
                NavigationService.RequestNavigateAction(typeof(WorkOrderV), query);
            }
        }

        /// <summary>
        /// Always enabled; the null check in view handles the case where no order is selected.
        /// </summary>
        private bool canView()
        {
            return true;
        }

        private DelegateCommand editCommand;
        public ICommand EditCommand
        {
            get
            {
                return editCommand
                    ?? (editCommand = new DelegateCommand(edit, canEdit));
            }
        }

        private void edit()
        {
            if (Model != null)
            {
                UriQuery query = new UriQuery();
                query.Add("id", Model.Id.ToString());
                NavigationService.RequestNavigateAction(typeof(WorkOrderEditV), query);
            }

        }

        private bool canEdit()
        {
            return true;
        }

        private DelegateCommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand
                    ?? (cancelCommand = new DelegateCommand(cancel, canCancel));
            }
        }

        private void cancel()
        {
            // The status is changed on the in-memory model first, and then SaveOperation from the
            // base class is called with that change in place.
            Model.Status = WorkOrderStatus.Cancelled;
            SaveOperation();
        }
        private bool canCancel()
        {
            // Disabled without the WorkOrder.Cancel right or when the order is already Cancelled;
            // any other status, Closed included, leaves it enabled for an authorized user.
            if(!SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkOrder.Cancel)))
            {
                return false;
            }
            if (Model.Status == WorkOrderStatus.Cancelled)
            {
                return false;
            }
            return true;
        }

        private DelegateCommand closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                return closeCommand
                    ?? (closeCommand = new DelegateCommand(close, canClose));
            }
        }

        private void close()
        {
            // Follows the same pattern as cancel: Closed is assigned before SaveOperation runs.
            Model.Status = WorkOrderStatus.Closed;
            SaveOperation();
        }

        private bool canClose()
        {
            if (!SecurityGuard.Authorized(RuleSet<MRPAuthorizationRules>.Rule(x => x.WorkOrder.Close)))
            {
                return false;
            }
            // Only an order that is already Closed is blocked here; a Cancelled order can still be
            // closed when the WorkOrder.Close rule authorizes it.
            if (Model.Status == WorkOrderStatus.Closed)
            {
                return false;
            }
            return true;
        }

 
    }

}
