/*
 * Edit view model for CRM documents that can be emailed after saving. It keeps a chosen email
 * template, attachments and a note alongside the entity. The template choice is stored on the
 * entity as the dynamic property "EmailTemplate" in preSave and restored from it in OnNavigatedTo.
 * Accept, Save and previewEmail share one pipeline: preSave, then saving on a background task,
 * then postSave on the UI context. Accept and Save then send the email; previewEmail publishes it
 * to a preview view. prepareEmail fills a copy of the template with placeholders and attaches the
 * rendered document, taken from the doc built by DocumentData.
 */
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Domain;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Grassland.Declarative;
using Grassland.Applications;
using Grassland.Enterprise.Applications;
using Grassland.Enterprise.Business;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Microsoft.Reporting.WinForms;
using System.IO;
using System.Windows.Forms;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace ObsaLin.Applications
{
    /// <summary>
    /// A view model for details about any T entity.
    /// </summary>
    /// <typeparam name="T">The type of entity that this view-model can host.</typeparam>
    public class CRMDocumentEditVM<T> : GrasslandEditVM<T> where T : Grassland.Foundation.GrasslandEntity, IId, IExtensible, IDocumentable, IEmailSupport, new()
    {
        /// <summary>
        /// The display name of T. It is used as the key for attachments and notes, and in user
        /// messages.
        /// </summary>
        protected string documentType;

        [Dependency]
        public IAsyncServiceBase<EmailTemplate> EmailTemplates { get; set; }
        [Dependency]
        public AttachmentsVM Attachments { get; set; }

        [Dependency]
        public NoteVM Note { get; set; }
        public CRMDocumentEditVM(IEventAggregator eventService)
        {
            // A template picked in the EmailTemplatesV list comes back through this event; see
            // selectEmailTemplate.
            eventService.GetEvent<ItemConfirmEvent<EmailTemplate>>().Subscribe(emailTemplateConfirmed);

            documentType = DisplayNameHelper.GetDisplayName(typeof(T));
        }

        private EmailTemplate selectedTemplate;

        private void emailTemplateConfirmed(EmailTemplate item)
        {

            // HandleEvent comes from the base class. When it is false, a confirmation published
            // elsewhere does not change this view model's template.
            if (!HandleEvent)
                return;
            SelectedTemplate = item;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            if (navigationContext != null)
            {
                if (Model != null)
                {
                    // Attachments and note are bound to this document by type name and id, which
                    // matches the keys used later in postSave.
                    Attachments.SetInterest(documentType, Model.Id);
                    Note.SetInterest(documentType, Model.Id);

                    EmailTemplate emailTemplate;
                    // This restores the template stored by preSave, looking it up by its saved
                    // integer id.
                    if (Model.Dynamic.ContainsProperty("EmailTemplate"))
                    {
                        emailTemplate = EmailTemplates.GetItem(Model.Dynamic.GetProperty<int>("EmailTemplate").ToString());
                        SelectedTemplate = emailTemplate;
                    }

                }
            }
        }

        /// <summary>
        /// The continuation that sends the email is given no scheduler argument; the last
        /// continuation runs back on the UI context. When the save failed, nothing else happens and
        /// the view stays open. When the send faulted, its exceptions are marked handled and an
        /// error is shown, and the view also stays open. Otherwise the view is closed.
        /// </summary>
        protected override void Accept()
        {


            // Save this entity.
            bool isNew;
            bool preSaveSuccessful = preSave(out isNew);

            if (!preSaveSuccessful)
                return;

            bool success = false;
            Task.Factory.StartNew(() => { return saving(Model); }).ContinueWith((x) =>
            {
                success = postSave(x, isNew);
            }, TaskScheduler.FromCurrentSynchronizationContext()).ContinueWith((x) =>
            {
                if (success)
                {
                    sendEmail();
                }
            }).ContinueWith((x) =>
            {
                if (!success)
                    return;

                if (x.IsFaulted)
                {
                    x.Exception.Handle(ex => { return true; });
                    notificatinEmailNotSent();
                }
                else
                {
                    NavigationService.RemoveActionView(this);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());



        }

        /// <summary>
        /// This follows the same pipeline as Accept, but leaves the view open. Any exception from
        /// sendEmail is caught and reported as "Email not sent".
        /// </summary>
        protected override void Save()
        {

            // Save this entity.
            bool isNew;
            bool preSaveSuccessful = preSave(out isNew);

            if (!preSaveSuccessful)
                return;

            bool success = false;
            Task.Factory.StartNew(() => { return saving(Model); }).ContinueWith((x) =>
            {
                success = postSave(x, isNew);
            }, TaskScheduler.FromCurrentSynchronizationContext()).ContinueWith((x) =>
            {
                try
                {
                    if (success)
                    {
                        sendEmail();
                    }
                }
                catch
                {
                    notificatinEmailNotSent();
                }
            });
        }

        /// <summary>
        /// Attachments and the note are saved only after the base save reports success, and they
        /// use Model.Id as read at that point.
        /// </summary>
        protected override bool postSave(Task<T> task, bool isNew)
        {

            var result = base.postSave(task, isNew);


            if (result)
            {
                Attachments.SaveAttachments(documentType, Model.Id);
                Note.SaveNote(Model.Id);
            }


            return result;
        }

        private void notificationEmailSent()
        {
            InteractionService.Success(ItemIdentifier(Model) + " is sent.", string.Format("Email sent"));
        }
        private void notificatinEmailNotSent()
        {
            InteractionService.Error(ItemIdentifier(Model) + " not is sent. Please check internet connection and try again later.", string.Format("Email not sent"));
        }

        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// The selected template is cloned before placeholder processing, so the substituted text
        /// goes into a copy, not into the SelectedTemplate instance. The attachment comes from
        /// doc.Parameters.Data. A "Viewer" key takes precedence, and the report viewer's output is
        /// attached. Otherwise a non-null "File" byte array is attached as
        /// "&lt;identifier&gt;.docx". If neither yields an attachment, the method returns null, and
        /// callers treat that as nothing to send.
        /// </summary>
        private Tuple<EmailTemplate, List<EmailAttachmentVM>> prepareEmail()
        {
            var placeholerProcessor = Container.Resolve<EmailPlaceholderProcessor>();

            var template = EntityCloner.Clone(SelectedTemplate);
            placeholerProcessor.Process(template, Model);


            EmailAttachmentVM attachmentVM = null;

            // Data is read as a string-keyed dictionary, so keys absent from the document are
            // detected instead of being read through the dynamic member.
            if ((doc.Parameters.Data as System.Collections.Generic.IDictionary<string, object>).ContainsKey("Viewer"))
            {
                ReportViewer viewer = doc.Parameters.Data.Viewer;
                attachmentVM = EmailAttachmentPreparer.PrepareAttachment(viewer, Model.Id, documentType, ItemIdentifier(Model));
            }
            else
            {
                if ((doc.Parameters.Data as System.Collections.Generic.IDictionary<string, object>).ContainsKey("File"))
                {
                    byte[] file = doc.Parameters.Data.File;
                    if (file != null)
                    {
                        attachmentVM = EmailAttachmentPreparer.PrepareAttachment(ItemIdentifier(Model) + ".docx", file, Model.Id, documentType, ItemIdentifier(Model));
                    }
                }
            }


            if (attachmentVM != null)
                return new Tuple<EmailTemplate, List<EmailAttachmentVM>>(template, new List<EmailAttachmentVM>() { attachmentVM });

            return null;

        }

        /// <summary>
        /// This does nothing when the entity has no sending address or no template is selected. The
        /// background task is waited on synchronously, so the caller blocks until the send finishes
        /// or fails. A failure in preparing or sending ends as an ApplicationException thrown to
        /// the caller; Accept and Save turn it into the error notification.
        /// </summary>
        protected virtual void sendEmail()
        {
            if (string.IsNullOrEmpty(Model.SendingEmail))
            {
                return;
            }

            if (SelectedTemplate != null)
            {
                IsBusy = true;
                ProgressInformation = "Preparing Email...";
                try
                {
                    var task = Task.Factory.StartNew(() =>
                    {
                        var preparedEmailPackage = prepareEmail();
                        if (preparedEmailPackage != null)
                        {
                            ProgressInformation = "Sending Email...";
                            var emailService = Container.Resolve<Grassland.Foundation.IEmailGrasslandService>();
                            emailService.Send(preparedEmailPackage.Item1.Subject, preparedEmailPackage.Item1.Content, Model.SendingEmail, preparedEmailPackage.Item2.Select(x => new Tuple<string, byte[]>(x.FileName, x.Data)).ToList());
                            ProgressInformation = "Email sent.";
                        }
                        else
                        {
                            // A null package, meaning no attachment was found, is reported as a
                            // failed send.
                            throw new ApplicationException("Email not sent.");
                        }

                    });
                    var conti = task.ContinueWith(x =>
                    {
                        if (x.IsFaulted)
                        {
                            // The failure is logged through the "GrasslandPolicy" policy before it
                            // is swallowed and rethrown as a plain failure.
                            ExceptionManager.HandleException(x.Exception, "GrasslandPolicy");
                            // The original exceptions are marked handled, so only the plain
                            // ApplicationException reaches the waiting code.
                            x.Exception.Handle(ex => { return true; });
                            throw new ApplicationException("Email not sent.");
                        }
                        else
                        {
                            notificationEmailSent();
                        }
                    });
                    try
                    {
                        // Wait rethrows the continuation's ApplicationException wrapped in an
                        // AggregateException. The catch below clears IsBusy and rethrows it
                        // unwrapped.
                        conti.Wait();
                        IsBusy = false;
                    }
                    catch (AggregateException )
                    {
                        IsBusy = false;
                        throw new ApplicationException("Email not sent.");

                    }



                }
                catch (AggregateException ex)
                {
                    // Any other AggregateException is shown in a message box and is not passed on.
                    MessageBox.Show(ex.ToString());
                }
            }
        }

        /// <summary>
        /// This writes the template choice onto the entity before the base pre-save, so the saved
        /// record remembers it. Clearing the selection removes the property.
        /// </summary>
        protected override bool preSave(out bool isNew)
        {
            if (SelectedTemplate != null)
            {
                Model.Dynamic.SetProperty("EmailTemplate", SelectedTemplate.Id);
            }
            else
            {
                Model.Dynamic.RemoveProperty("EmailTemplate");
            }

            return base.preSave(out isNew);
        }


        public EmailTemplate SelectedTemplate
        {
            get
            {
                return selectedTemplate;
            }
            set
            {
                selectedTemplate = value;
                RaisePropertyChanged(() => SelectedTemplate);
                // SendEmail is derived from SelectedTemplate, so its change is raised together
                // with it.
                RaisePropertyChanged(() => SendEmail);
            }
        }

        public bool SendEmail
        {
            get
            {
                return SelectedTemplate != null;
            }
        }

        private ICommand selectEmailTemplateCommand;

        public ICommand SelectEmailTemplateCommand
        {
            get
            {
                return selectEmailTemplateCommand
                    ?? (selectEmailTemplateCommand = new DelegateCommand(selectEmailTemplate));
            }
        }

        /// <summary>
        /// This acts as a toggle. With no template selected, it opens the template list, but only
        /// when the entity has an address to send to. With a template selected, it clears the
        /// selection.
        /// </summary>
        private void selectEmailTemplate()
        {
            if (SelectedTemplate == null)
            {
                if (string.IsNullOrEmpty(Model.SendingEmail))
                {
                    InteractionService.Info(string.Format("To enable email, please key in email in the " + documentType + "."), string.Format("Email missing"));
                }
                else
                {

                    NavigationService.RequestNavigateData(typeof(EmailTemplatesV), Grassland.Infrastructure.DisplayMode.View, null);
                }
            }
            else
            {
                SelectedTemplate = null;
            }

        }

        private ICommand viewEmailTemplateCommand;

        public ICommand ViewEmailTemplateCommand
        {
            get
            {
                return viewEmailTemplateCommand
                    ?? (viewEmailTemplateCommand = new DelegateCommand(viewEmailTemplate));
            }
        }

        private void viewEmailTemplate()
        {
            if (SelectedTemplate != null)
            {
                // The template is opened for editing by its id passed as a query parameter.
                UriQuery parameters = new UriQuery() { { "id", SelectedTemplate.Id.ToString() } };

                NavigationService.RequestNavigateAction(typeof(EmailTemplateEditV), parameters);
            }
        }

        private String progressInformation = "saving in progress...";

        public String ProgressInformation
        {
            get
            {
                return progressInformation;
            }
            set
            {
                progressInformation = value;
                RaisePropertyChanged(() => ProgressInformation);
            }
        }

        /// <summary>
        /// Every read of DocumentData replaces doc, and prepareEmail reads the most recent one.
        /// </summary>
        protected InteractionDocument doc;
        /// <summary>
        /// This builds a new InteractionDocument from the entity's document type name, id and
        /// document id, with templates enabled, and returns its parameters.
        /// </summary>
        protected override DocumentViewData DocumentData
        {
            get
            {
                doc = new InteractionDocument();
                doc.Parameters.DocumentType = Model.Document.DocumentTypeName;
                doc.Parameters.Data.Id = Model.Id;
                doc.Parameters.DocumentName = Model.Document.DocumentId;
                doc.TemplateEnabled = true;
                return doc.Parameters;
            }
        }

        private ICommand previewEmailCommad;
        public ICommand PreviewEmailCommand
        {
            get
            {
                return previewEmailCommad
                    ?? (previewEmailCommad = new DelegateCommand(previewEmail, canPreviewEmail));
            }
        }

        /// <summary>
        /// This saves first, then navigates to a new PreviewEmailV. A fresh Guid is passed as its
        /// "id" and travels with the published package, so the preview can match the package to
        /// itself. The package is published only when prepareEmail finds an attachment; otherwise
        /// the preview opens with nothing published for it. Timing messages go to the "Performance"
        /// log category.
        /// </summary>
        private void previewEmail()
        {
            bool isNew;
            bool preSaveSuccessful = preSave(out isNew);

            if (!preSaveSuccessful)
                return;
            bool success = false;
            Task.Factory.StartNew(() => { return saving(Model); }).ContinueWith((x) =>
            {
                Logger.Write("Continue with saving", "Performance");
                success = postSave(x, isNew);
                Logger.Write("Saved", "Performance");
                if (!success)
                    return;

                UriQuery uri = new UriQuery();
                Guid guid = Guid.NewGuid();

                uri.Add("id", guid.ToString());
                uri.Add("viewname", "Email Preview for " + ItemIdentifier(Model));


                NavigationService.RequestNavigateAction(typeof(PreviewEmailV), uri);

                Logger.Write("Prepare Email", "Performance");
                var package = prepareEmail();
                Logger.Write("Finished preparing Email", "Performance");
                if (package != null)
                {
                    Tuple<Guid, EmailTemplate, List<EmailAttachmentVM>, string> previewPackage = new Tuple<Guid, EmailTemplate, List<EmailAttachmentVM>, string>(guid, package.Item1, package.Item2, Model.SendingEmail);
                    EventService.GetEvent<ItemConfirmEvent<Tuple<Guid, EmailTemplate, List<EmailAttachmentVM>, string>>>().Publish(previewPackage);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext()).ContinueWith((x) =>
            {
                if (!success)
                    return;
                Logger.Write("Navigation Remove Action View", "Performance");
                // Runs only when saving succeeded.
                NavigationService.RemoveActionView(this);
            }, TaskScheduler.FromCurrentSynchronizationContext());


        }

        /// <summary>
        /// The preview needs a template to fill, so it is available only while one is selected.
        /// </summary>
        protected virtual bool canPreviewEmail()
        {
            return SelectedTemplate != null;
        }
    }
}
