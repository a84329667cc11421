/*
 * Drives an edit screen for one entity of type T: navigation loads the record named by the id
 * parameter or creates a new one, and Save or Accept submit it. Both commands run in the same
 * order: preSave sets the busy flag and works out whether the item is new, saving submits Model on
 * a thread-pool task, and postSave runs on the captured UI context. There it notifies, requests a
 * document, resets the modification baseline and publishes a refresh. Accept closes the action
 * view after a successful save, and Reject closes it without saving. Validation combines a
 * validator for T, one for the view model and the validate hook.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Event;
using Grassland.Infrastructure.Interaction;
using Grassland.Infrastructure.Navigation;
using Grassland.Services;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using Grassland.Domain;

namespace Grassland.Applications
{
    public class GrasslandEditVM<T> : NotificationObject, IDataErrorInfo, IConfirmNavigationRequest, INavigationAware, IConfirmCloseRequest
        where T : GrasslandEntity, new()
    {
        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        [Dependency]
        public ValidatorFactory ValidationService { get; set; }

        [Dependency]
        public IEventAggregator EventService { get; set; }

        [Dependency]
        public IServiceBase<T> Service { get; set; }

        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        /// <summary>
        /// True only when the first active view in the region named ActionRegion is bound to this
        /// instance; false when that region has no active view.
        /// </summary>
        public bool HandleEvent
        {
            get
            {
                var d = NavigationService.DataActionManager.Regions["ActionRegion"].ActiveViews.FirstOrDefault();

                return d != null && (d as FrameworkElement).DataContext == this;
            }
        }

        private bool isBusy;
        /// <summary>
        /// Setting IsBusy also raises IsNotBusy, because that property has no backing field of its
        /// own and bindings to it would otherwise miss the change.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                RaisePropertyChanged(() => IsBusy);
                RaisePropertyChanged(() => IsNotBusy);
            }
        }

        public bool IsNotBusy
        {
            get { return !isBusy; }
        }

        /// <summary>
        /// The navigation parameter that names the record to load.
        /// </summary>
        public const string QueryActivityKey = "id";

        /// <summary>
        /// Passed unchanged to Service.GetItem when a record is loaded by id; it stays null unless
        /// a subclass assigns it.
        /// </summary>
        protected string[] includes;
        /// <summary>
        /// Lets navigation reuse this view only for the same record: for an IId model with Id 42,
        /// the parameter id=42 matches, because Id.ToString() is compared as text. An empty id or a
        /// model without IId never matches, so screens for new items are not reused.
        /// </summary>
        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            if (navigationContext != null)
            {
                var id = navigationContext.Parameters["id"];
                if (string.IsNullOrEmpty(id) == false && Model != null && Model is IId)
                {
                    if ((Model as IId).Id.ToString() == id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// A non-empty id loads that record, otherwise a fresh T is created; the matching hook runs
        /// next, then modelNavigatedTo in both cases.
        /// </summary>
        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext != null)
            {
                var id = navigationContext.Parameters["id"];

                if (string.IsNullOrEmpty(id) == false)
                {
                    Model = Service.GetItem(id, includes);
                    modelRetrieved(navigationContext.Parameters);
                }
                else
                {
                    NewItem();
                    modelCreated(navigationContext.Parameters);
                }
                // The baseline for IsModified is taken after all three hooks, so changes the hooks
                // make to Model do not count as user edits.
                modelNavigatedTo(navigationContext.Parameters);

                // making modification checker for the document 
                modificationChecker.SetOriginal(Model);
            }
        }

        protected virtual void modelRetrieved(UriQuery query) { }
        protected virtual void modelCreated(UriQuery query) { }
        protected virtual void modelNavigatedTo(UriQuery query) { }

        /// <summary>
        /// The setter calls onModelChanging with the old value and onModelChanged with the new one
        /// before raising the change. saving also assigns through here, so these hooks can run on
        /// the background task.
        /// </summary>
        public virtual T Model
        {
            get { return model; }
            set
            {
                onModelChanging(model);
                model = value;
                onModelChanged(model);
                RaisePropertyChanged(() => Model);
            }
        }

        protected virtual void onModelChanging(T model) { }
        protected virtual void onModelChanged(T model) { }
        protected virtual Boolean validate()
        {
            return true;
        }

        /// <summary>
        /// Holds the snapshot that IsModified compares against; it is reset after navigation and
        /// after every successful save.
        /// </summary>
        protected ModificationChecker modificationChecker = new ModificationChecker();

        private T model;
        private DelegateCommand saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                return saveCommand
                    ?? (saveCommand = new DelegateCommand(Save, CanSave));
            }

        }
        /// <summary>
        /// Submits without closing the view. preSave can cancel before any task starts. The
        /// continuation is bound to the synchronization context current at this call, so the call
        /// needs one, as the UI thread has.
        /// </summary>
        protected virtual void Save()
        {
            Boolean isNew = false;
            bool check = preSave(out isNew);
            if (check == false) return;
            (Task<T>.Factory.StartNew(() =>
            {
                return saving(Model);
            })).ContinueWith((x) =>
            {
                // On failure the busy flag is cleared and the exception is thrown again inside the
                // continuation, so postSave is only reached for a completed task on this path.
                if (x.IsFaulted)
                {
                    IsBusy = false;
                    throw x.Exception;
                }
                else
                {
                    postSave(x, isNew);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Enabled only when the validator for T reports nothing for Model, the view model's own
        /// validator reports nothing, and the validate hook returns true.
        /// </summary>
        protected virtual Boolean CanSave()
        {
            return !ModelValidator.Validate(Model).Any() && IsValid && validate();
        }

        private DelegateCommand acceptCommand;
        public ICommand AcceptCommand
        {
            get
            {
                return acceptCommand
                    ?? (acceptCommand = new DelegateCommand(Accept, CanAccept));
            } 
        }

        private DocumentViewData data;
        /// <summary>
        /// Each read builds a new DocumentViewData from the model's Document and adds the Id when
        /// the model implements IId; a model without IDocumentable gives null.
        /// </summary>
        protected virtual DocumentViewData DocumentData
        {
            get
            {
                if (Model is IDocumentable)
                {
                    var a = Model as IDocumentable;
                    data = new DocumentViewData()
                    {
                        DocumentType = a.Document.DocumentTypeName,
                        DocumentName = a.Document.DocumentId
                    };
                    if (Model is IId)
                    {
                        data.Data.Id = (Model as IId).Id;
                    }
                    return data;
                }
                return null;
            }
        }
        /// <summary>
        /// What prints the document after a save: the model's type (its IDocumentGenerator&lt;T&gt;), or the
        /// generator a screen names when its model prints one way or another.
        /// </summary>
        protected virtual Type DocumentTargetType
        {
            get { return Model.GetType(); }
        }
        /// <summary>
        /// Uses the same pipeline as Save, but a faulted submit shows the exception text in an
        /// alert instead of calling postSave. A postSave that returns true closes the action view.
        /// </summary>
        protected virtual void Accept()
        {
            Boolean isNew = false;
            bool check = preSave(out isNew);
            if (check == false) return;
            try
            {
                (Task<T>.Factory.StartNew(() =>
                {
                    return saving(Model);
                })).ContinueWith((x) =>
                {
                    if (x.IsFaulted)
                    {
                        InteractionService.Raise(new Alert { Content = x.Exception.ToString() });
                        IsBusy = false;
                    }
                    else
                    {

                        if (postSave(x, isNew))
                        {
                            NavigationService.RemoveActionView(this);
                        }
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (AggregateException e)
            {
                InteractionService.Raise(new Alert { Content = string.Join(Environment.NewLine, e.InnerExceptions.Select(x => { return x.ToString(); })) });
            }
        }

        /// <summary>
        /// This runs on a background thread. An exception from Submit is shown here and thrown
        /// again, so the task faults and the save counts as failed; Model keeps its previous value.
        /// </summary>
        protected virtual T saving(T model)
        {
            try
            {
                // Assigning the result replaces Model, so the value returned here and read later
                // by postSave is the object Submit gave back, not the one passed in.
                Model = Service.Submit(model);
            }
            catch (Exception e)
            {
                InteractionService.Raise(new Alert { Content = e.ToString() });
                throw;
            }
            return Model;
        }

        /// <summary>
        /// Used when navigation carries no id; the new() constraint on T supplies the parameterless
        /// constructor.
        /// </summary>
        protected virtual void NewItem()
        {
            Model = new T();
        }

        protected virtual Boolean CanAccept()
        {
            return !ModelValidator.Validate(Model).Any() && IsValid && validate();
        }

        /// <summary>
        /// Sets IsBusy first, so every path after a true result must clear it, as postSave and the
        /// faulted branches do. isNew is true only for an IId model whose Id is 0; a model without
        /// IId is reported as an update. Returning false stops Save or Accept before any task
        /// starts.
        /// </summary>
        protected virtual Boolean preSave(out Boolean isNew)
        {
            IsBusy = true;
            isNew = false;
            if (Model is IId)
            {
                isNew = (Model as IId).Id == 0;
            }

            // Extensible models serialize their dynamic values here, before the submit runs.
            if (Model is IExtensible)
            {
                (Model as IExtensible)?.Dynamic.Serialize();
            }
            return true;
        }

        /// <summary>
        /// Runs on the UI context after the submit. A faulted task goes through the exception
        /// policy named GrasslandPolicy, shows the save error and returns false, which keeps Accept
        /// from closing the view.
        /// </summary>
        protected virtual Boolean postSave(Task<T> task, Boolean isNew)
        {
            if (task.IsFaulted)
            {
                ExceptionManager.HandleException(task.Exception, "GrasslandPolicy");
                showSaveError();
                IsBusy = false;
                return false;
            }
            else
            {
                // Uses the isNew captured in preSave, before Model was replaced by the submitted
                // result, to choose between the create and update messages.
                if (isNew)
                {
                    InteractionService.Success(string.Format(
                        Grassland.Applications.Properties.Resources.Ntfcn_Create_Content, 
                        ItemIdentifier(Model)),
                        string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Create_Title, ItemName));
                }
                else
                {
                    InteractionService.Success(string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Update_Content, ItemIdentifier(Model)),
                        string.Format(Grassland.Applications.Properties.Resources.Ntfcn_Update_Title, ItemName));
                }

                // DocumentData is read twice here and builds a separate instance each time; the
                // request is made for DocumentTargetType.
                if (Model is IDocumentable && DocumentData != null)
                {
                    NavigationService.RequestDocument(DocumentTargetType, DocumentData);
                }

                // Errors while resetting the baseline, refreshing the title or publishing
                // RefreshEvent are shown in an alert without turning the save into a failure; busy
                // is still cleared and true is returned.
                try
                {
                    modificationChecker.SetOriginal(Model);
                    RaisePropertyChanged(() => ViewName);
                    EventService.GetEvent<RefreshEvent<T>>().Publish(Model);
                }
                catch (Exception e)
                {
                    InteractionService.Raise(new Alert { Content = e.ToString() });
                }

                IsBusy = false;
                return true;
            }
        }

        /// <summary>
        /// Names the item through ItemIdentifier, so an item without an identifier shows as New
        /// followed by ItemName.
        /// </summary>
        protected virtual void showSaveError()
        {
            InteractionService.Error(string.Format(Grassland.Applications.Properties.Resources.Ntfcn_ErrorCreateUpdateDelete_Content, ItemIdentifier(Model)), Grassland.Applications.Properties.Resources.Ntfcn_ErrorCreateUpdateDelete_Title);
        }

        private DelegateCommand rejectCommand;
        public ICommand RejectCommand
        {
            get
            {
                return rejectCommand
                    ?? (rejectCommand = new DelegateCommand(Reject, CanReject));
            }
        }
        /// <summary>
        /// Closes the action view without saving anything; CanReject always allows it.
        /// </summary>
        protected virtual void Reject()
        {
            NavigationService.RemoveActionView(this);
        }
        protected virtual Boolean CanReject()
        {
            return true;
        }

        private Validator<T> modelValidator;
        /// <summary>
        /// Validator for T, created on first use from ValidationService and then reused; it checks
        /// Model, not the view model.
        /// </summary>
        protected Validator<T> ModelValidator
        {
            get
            {
                return modelValidator ?? (modelValidator = ValidationService.CreateValidator<T>());
            }
        }

        private Validator validator;
        /// <summary>
        /// Validator for the view model's runtime type, so rules declared for a subclass are
        /// included; it is built lazily and can be replaced through the setter.
        /// </summary>
        protected Validator Validator
        {
            get
            {
                return validator ?? (validator = ValidationService.CreateValidator(this.GetType()));
            }
            set { validator = value; }
        }

        /// <summary>
        /// Reports no object-level error; errors are given per property through the indexer.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Validates the whole view model on each call and keeps the messages whose key equals the
        /// property name, joined with no separator: messages "A" and "B" give "AB", and no messages
        /// give an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var result = Validator.Validate(this)
                    .Where(x => x.Key == columnName)
                    .Select(x => x.Message)
                    .ToList();

                if (result.Count > 0)
                {
                    string error = string.Empty;
                    result.ForEach(x => error += x);
                    return error;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs the view model validator again on every read, with no caching.
        /// </summary>
        public Boolean IsValid
        {
            get
            {
                return !Validator.Validate(this).Any();
            }
        }

        /// <summary>
        /// Always lets navigation proceed without asking.
        /// </summary>
        public virtual void ConfirmNavigationRequest(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            continuationCallback(true);
        }

        private string itemName;
        /// <summary>
        /// Falls back to the display name of T when unset or set to an empty string, and caches
        /// that value.
        /// </summary>
        public virtual String ItemName
        {
            set { itemName = value; }
            get
            {
                if (string.IsNullOrEmpty(itemName))
                {
                    itemName = DisplayNameHelper.GetDisplayName(typeof(T));
                }
                return itemName; 
            }
        }

        /// <summary>
        /// For an item whose identifier is empty, returns New followed by ItemName, e.g. "New
        /// Order" when ItemName is Order.
        /// </summary>
        public virtual String ItemIdentifier(T item)
        {
            var result = ItemIdentifierHelper.GetIdentifier(item);
            if (string.IsNullOrEmpty(result))
            {
                return String.Format("New {0}", ItemName);
            }
            return result;
        }
        /// <summary>
        /// A saved model reads as ItemName and identifier, e.g. "Order - 15" for identifier 15; a
        /// null or new model gives New followed by ItemName.
        /// </summary>
        public virtual String ViewName
        {
            get
            {
                if (Model != null && IsNew == false)
                {
                    var i = ItemIdentifier(Model);
                    if (!string.IsNullOrEmpty(i))
                    {
                        return String.Format("{0} - {1}", ItemName, i);
                    }
                    else
                    {
                        return String.Format("{0}", ItemName);
                    }
                }
                return String.Format("New {0}", ItemName);
            }
        }

        /// <summary>
        /// True only for an IId model with a non-zero Id; models that do not implement IId always
        /// count as new.
        /// </summary>
        public bool IsEdit
        {
            get
            {
                return (Model != null && Model is IId && (Model as IId).Id != 0);
            }
        }

        public bool IsNew
        {
            get
            {
                return IsEdit == false;
            }
        }

        /// <summary>
        /// Asks a Yes/No/Cancel question about saving changes; the answer reaches
        /// RequestCloseProcess through the callback, and close stays true unless that callback sets
        /// it otherwise.
        /// </summary>
        public virtual Boolean ConfirmCloseRequest()
        {
            Boolean close = true;
            InteractionService.Raise(new ResponseRequest()
            {
                Title = string.Format(Grassland.Applications.Properties.Resources.Cfmn_SaveChanges_Title, ItemIdentifier(Model)),
                Content = string.Format(Grassland.Applications.Properties.Resources.Cfmn_SaveChanges_Content, ItemIdentifier(Model)),
                ButtonType = (int)System.Windows.MessageBoxButton.YesNoCancel
            }, x =>
            {
                close = RequestCloseProcess(x);
            });

            return close;
        }

        /// <summary>
        /// Compares Model with the snapshot last passed to modificationChecker.SetOriginal.
        /// </summary>
        public virtual Boolean IsModified
        {
            get
            {
                return modificationChecker.IsModified(Model);
            }
        }

        /// <summary>
        /// A null Result returns false and keeps the view open. True runs Accept, which closes the
        /// view only after a successful save, and false closes the view without saving; both
        /// non-null answers return true.
        /// </summary>
        protected virtual Boolean RequestCloseProcess(Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification notification)
        {
            var result = notification as ResponseRequest;
            var r = result.Result;

            if (r == null) return false;

            if (result.Result.Value == true)
            {
                Accept();
            }
            else
            {
                NavigationService.RemoveActionView(this);
            }

            return true;
        }
    }
}
