/*
 * Lets a user pick a new value for the entity's Status property and save it through the inherited
 * edit pipeline. Every Model assignment rebuilds the status choices by reflection from the Status
 * property's type and preselects the first one. preSave writes the chosen value onto Model before
 * the base save. postSave builds its success message from the saved status, then resets the
 * modification baseline and publishes a refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Infrastructure;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.ViewModel;

namespace Grassland.Applications
{
    public class DocumentStatusChangeVM<T>: GrasslandEditVM<T>
        where T: GrasslandEntity, new()
    {
        public DocumentStatusChangeVM()
        {

        }

        public List<Tuple<object, string>> StatusList
        {
            get;
            set;
        }

        public object SelectedStatus
        {
            get;
            set;
        }


        /// <summary>
        /// T must have a public property named Status, or GetProperty returns null and this throws;
        /// the list needs at least one entry, because First throws on an empty sequence.
        /// </summary>
        private void prepareStatusList()
        {
            Type type = typeof(T);

            // check status
            var prop = type.GetProperty("Status");
            StatusList = prop.PropertyType.GetSelectionList("Select New Status");
            SelectedStatus = StatusList.First().Item1;
            RaisePropertyChanged(() => SelectedStatus);
            RaisePropertyChanged(() => StatusList);
        }

        /// <summary>
        /// Runs on every Model assignment, including the one inside saving on the background task,
        /// so SelectedStatus goes back to the first entry after each submit.
        /// </summary>
        protected override void onModelChanged(T model)
        {
            prepareStatusList();
        }

        public override string ViewName
        {
            get
            {
                if (Model != null && Model is GrasslandDocumentable)
                {
                    return "Change Status - " + (Model as GrasslandDocumentable).DocumentId;
                }
                return "Change Status";
            }
        }

        /// <summary>
        /// Replaces the base validation checks: Accept is enabled whenever any status is chosen.
        /// </summary>
        protected override bool CanAccept()
        {
            return SelectedStatus != null;
        }

        protected override bool preSave(out bool isNew)
        {
            Type type = typeof(T);

            // check status
            var prop = type.GetProperty("Status");
            prop.SetValue(Model, SelectedStatus);
            
            return base.preSave(out isNew);
        }

        protected override bool postSave(System.Threading.Tasks.Task<T> task, bool isNew)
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
                Type type = typeof(T);

                // check status
                var prop = type.GetProperty("Status");
                var status = prop.GetValue(Model);
                var result = Model.Convert(status);
                InteractionService.Success(result.Content.ToString(), result.Title);

                modificationChecker.SetOriginal(Model);

                RaisePropertyChanged(() => ViewName);
                EventService.GetEvent<Grassland.Infrastructure.Event.RefreshEvent<T>>().Publish(Model);
                IsBusy = false;
                return true;
            }
        }
    }
}
