/*
 * Holds an editable note for an entity identified by a name and an id, and saves it through an
 * injected service. Unity fills Service and InteractionService through the [Dependency]
 * properties. SetInterest must run first, because saving reads Model. SaveCommand runs save, which
 * submits Model and then raises a success or failure notification through InteractionService.
 */
using Grassland.Applications;
using ObsaLin.Common;
using Grassland.Enterprise.Domain;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Windows.Input;

namespace ObsaLin.Applications
{
    public class NoteVM : NotificationObject
    {
        private bool showSave;
        private DelegateCommand saveCommand;
        public bool ShowSave
        {
            get { return showSave; }
            // The change notice is raised on every set, even when the value does not change.
            set { showSave = value; RaisePropertyChanged(() => ShowSave); }
        }

        [Dependency]
        public IInterestEntityService Service { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        public InterestEntity Model { get; set; }

        public void SetInterest(string name, int id)
        {
            // The model is reloaded only when there is none yet or the name/id key differs, so
            // repeated calls for the same entity keep any unsaved edits in Model.
            if (Model == null || Model.EntityName != name || Model.EntityId != id)
            {
                Model = Service.GetInterestWithNote(name, id);
                // When the service finds nothing, a new in-memory entity carrying the key is
                // created. Either way Model and Model.Note are non-null afterwards.
                if (Model == null)
                    Model = new InterestEntity() { EntityName = name, EntityId = id };
                if (Model.Note == null)
                    Model.Note = new Note();
            }
        }

        public ICommand SaveCommand
        {
            // The command is created on first read and then reused.
            get { return saveCommand ?? (saveCommand = new DelegateCommand(save)); }
        }

        private void save()
        {
            // Any exception from SaveNote is caught and turned into a failure notification; the
            // exception itself is not kept.
            try
            {
                SaveNote(Model.EntityId);
                InteractionService.Raise(new Notification()
                {
                    Title = string.Format("Private Note"),
                    Content = string.Format("Private Note updated")
                });
            }
            catch
            {
                InteractionService.Raise(new Notification()
                {
                    Title = string.Format("Private Note"),
                    Content = string.Format("Private Note updated failed. Please try again later.")
                });
            }
        }

        public void SaveNote(int modelId)
        {
            // The given id overwrites Model.EntityId before submitting. Model is then replaced by
            // whatever Submit returns.
            Model.EntityId = modelId;
            Model = Service.Submit(Model);
        }
    }
}
