/*
 * Keeps a private note for one entity, identified by name and id, and saves it on command.
 * SetInterest chooses the target, SaveCommand runs save, and save submits Model through
 * InterestEntities and reports the outcome with InteractionService. Both services are Unity
 * dependency properties, so they stay null unless the container builds or fills the object.
 */
using Grassland.Applications;
using Grassland.Enterprise.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System.Windows.Input;

namespace Grassland.Enterprise.Applications
{
    public class NoteVM : NotificationObject
    {

        bool showSave;
        public bool ShowSave
        {
            get
            {
                return showSave;
            }
            set
            {
                showSave = value;
                RaisePropertyChanged(() => ShowSave);
            }
        }

        DelegateCommand saveCommand;

        [Dependency]
        public IServiceBase<InterestEntity> InterestEntities { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        public InterestEntity Model { get; set; }


        /// <summary>
        /// Calling again with the same name and id keeps the current Model and any unsaved edits; a
        /// different target gets a fresh entity, with nothing loaded from storage.
        /// </summary>
        public void SetInterest(string name, int id)
        {
            // Model is replaced when it is null or belongs to a different name or id.
            if (Model == null || Model.EntityName != name || Model.EntityId != id)
            {
                Model = new InterestEntity
                {
                    EntityName = name,
                    EntityId = id
                };
                if (Model.Note == null)
                {
                    Model.Note = new Note();
                }
                
            }
        }


        public ICommand SaveCommand
        {
            get
            {
                return saveCommand ?? (saveCommand = new DelegateCommand(save));

            }
        }

        /// <summary>
        /// Any exception, including one from a null Model, is caught and shown only as a generic
        /// failure message.
        /// </summary>
        private void save()
        {
            // save model note to database
            try
            {
                SaveNote(Model.EntityId);
                InteractionService.Success($"Private Note updated", $"Private Note");
            }
            catch
            {
                InteractionService.Error($"Private Note updated failed. Please try again later.", $"Private Note");
            }
        }

        /// <summary>
        /// Model is replaced by what Submit returns, so later edits and saves work on that object.
        /// </summary>
        public void SaveNote(int modelId)
        {
            Model.EntityId = modelId;
            Model = InterestEntities.Submit(Model);
        }
    }
}
