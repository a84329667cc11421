/*
 * Backs a preview-and-send email screen. Navigation supplies an id and a view name, and a
 * published ItemConfirmEvent whose tuple carries that same Guid then fills in the recipient, the
 * email template and the attachments; payloads for other ids are ignored. AcceptCommand sends the
 * template's subject and content with the attachments on a worker task and reports the outcome on
 * the UI thread, closing the view only after a successful send. RejectCommand closes the view
 * without sending. OnNavigatedTo must set the id before the matching payload is published, since
 * until then the field holds Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using System.Linq.Expressions;
using System.Windows.Input;
using Grassland.Infrastructure;
using Microsoft.Practices.Unity;
using Grassland.Infrastructure.Navigation;
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using System.Threading.Tasks;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;
using Grassland.Infrastructure.Event;

namespace ObsaLin.Applications
{
    public class PreviewEmailVM : NotificationObject, INavigationAware
    {
        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        EmailTemplate model;

        public EmailTemplate Model
        {
            get { return model; }
            set { model = value; RaisePropertyChanged(() => Model); }
        }


        string sendTo;

        public string SendTo
        {
            get { return sendTo; }
            set { sendTo = value; RaisePropertyChanged(() => SendTo); }
        }



        string subject;

        public string Subject
        {
            get { return subject; }
            set { subject = value; RaisePropertyChanged(() => Subject); }
        }



        string content;

        public string Content
        {
            get { return content; }
            set { content = value; RaisePropertyChanged(() => Content); }
        }



        List<EmailAttachmentVM> attachments;

        public List<EmailAttachmentVM> Attachments
        {
            get { return attachments; }
            set { attachments = value; RaisePropertyChanged(() => Attachments); }
        }

        Guid id { get; set; }

        /// <summary>
        /// Only the constructor parameter is usable here, because Unity fills the [Dependency]
        /// properties after construction, so NavigationService, Container and InteractionService
        /// are still null at this point.
        /// </summary>
        public PreviewEmailVM(IEventAggregator eventService)
        {
            // No thread option is given, so Prism calls processPayload on the publishing thread,
            // and the setters raise their change notifications there.
            eventService.GetEvent<ItemConfirmEvent<Tuple<Guid, EmailTemplate, List<EmailAttachmentVM>, string>>>().Subscribe(processPayload);
        }

        void processPayload(Tuple<Guid, EmailTemplate, List<EmailAttachmentVM>, string> payload)
        {
            // Several previews may be subscribed at once, and the Guid match picks the one opened
            // for this item. Item2 is the template, Item3 the attachments and Item4 the recipient.
            if (payload.Item1 == id)
            {
                this.SendTo = payload.Item4;
                this.Model = payload.Item2;
                this.Attachments = payload.Item3;
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false makes Prism create a new view for each navigation request instead of
            // reusing this one, so each preview keeps its own id.
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext == null) return;

            // Guid.Parse throws FormatException on a non-empty value that is not a Guid. An empty
            // or missing id keeps the current value, which is Guid.Empty on a new instance.
            var idText = navigationContext.Parameters["id"];
            if (!string.IsNullOrEmpty(idText))
            {
                id = Guid.Parse(idText);
            }

            var viewText = navigationContext.Parameters["viewname"];
            if (!string.IsNullOrEmpty(viewText))
            {
                ViewName = viewText;
            }
        }

        string viewName;
        public string ViewName
        {
            get { return viewName; }
            set { viewName = value; RaisePropertyChanged(() => ViewName); }
        }


        bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            // IsNotBusy has no field of its own, so its change is raised here together with
            // IsBusy.
            set { isBusy = value; RaisePropertyChanged(() => IsBusy); RaisePropertyChanged(() => IsNotBusy); }
        }

        public bool IsNotBusy { get { return !isBusy; } }

        DelegateCommand acceptCommand;
        public ICommand AcceptCommand
        {
            get
            {
                // The command is created on first read and then reused.
                return acceptCommand ?? (acceptCommand = new DelegateCommand(Accept, CanAccept));
            }
        }


        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        void Accept()
        {
            // IsBusy stays true until the continuation resets it, on success and on failure alike.
            this.IsBusy = true;

            // The send runs on a pool thread. The continuation is scheduled on the synchronization
            // context captured here (the UI thread when the command fires), so messages and
            // property changes happen there.
            Task.Factory.StartNew(() =>
            {
                var api = Container.Resolve<IEmailGrasslandService>();

                // Subject and content come from the template in Model, not from the Subject and
                // Content properties. Each attachment becomes a (file name, bytes) pair, and a
                // null Attachments list throws inside the task, which ends in the failure branch.
                api.Send(this.Model.Subject, this.Model.Content, this.SendTo, Attachments.Select(x => new Tuple<string, byte[]>(x.FileName, x.Data)).ToList());


            }).ContinueWith(x =>
            {
                if (x.IsFaulted)
                {
                    // Returning true marks every inner exception as handled, so the fault is not
                    // rethrown. The user sees only the generic message, and the view stays open
                    // for another try.
                    x.Exception.Handle((ex) =>
                    {
                        return true;
                    });

                    InteractionService.Error(string.Format("Document not is sent. Please check internet connection and try again later."), string.Format("Email not sent"));

                }
                else
                {
                    InteractionService.Success(string.Format("Email is sent"), string.Format("Email sent"));

                    NavigationService.RemoveActionView(this);
                }

                this.IsBusy = false;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        bool CanAccept()
        {
            return true;
        }

        DelegateCommand rejectCommand;
        public ICommand RejectCommand
        {
            get
            {
                return rejectCommand ?? (rejectCommand = new DelegateCommand(Reject, CanReject));
            }
        }

        void Reject()
        {
            // Closes the preview without sending anything.
            NavigationService.RemoveActionView(this);
        }

        bool CanReject()
        {
            return true;
        }
    }
}
