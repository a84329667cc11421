/*
 * Lets the user pick a new value for the entity's Status property and saves it. Each time the
 * model changes, the choices are rebuilt by reflection from the type of T's Status property, and
 * the first entry is preselected. Accept is allowed only while a choice is selected. Before the
 * base save runs, the choice is written into the model. After the save, the user is notified and a
 * refresh event is published for T.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure.Event;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Interactivity;

namespace Grassland.Applications
{

    public class StatusChangeVM<T> : GrasslandEditVM<T> where T : GrasslandEntity, new()
    {

        public StatusChangeVM()
        {
        }

        public List<System.Tuple<object, string>> StatusList { get; set; }
        public object SelectedStatus { get; set; }

        private void prepareStatusList()
        {
            var type = typeof (T);
            // T must have a public property named Status, or GetProperty returns null and the next
            // line throws.
            var statusProperty = type.GetProperty("Status");
            StatusList = statusProperty.PropertyType.GetSelectionList("Select New Status");
            // First() throws if the selection list comes back empty.
            SelectedStatus = StatusList.First().Item1;
            
            RaisePropertyChanged(() => SelectedStatus);
            RaisePropertyChanged(() => StatusList);
        }

        /// <summary>
        /// The status list is rebuilt on every model change, so SelectedStatus goes back to the
        /// first entry.
        /// </summary>
        protected override void onModelChanged(T model)
        {
            prepareStatusList();
        }

        protected override bool CanAccept()
        {
            return SelectedStatus != null;
        }

        protected override bool preSave(out bool isNew)
        {
            var type = typeof (T);
            var statusProperty = type.GetProperty("Status");
            // The value is written before base.preSave runs, so the base save works on the model
            // with the new status.
            statusProperty.SetValue(Model, SelectedStatus);
            return base.preSave(out isNew);
        }
        /// <summary>
        /// On failure the error goes through the "GrasslandPolicy" handler; on success the user gets
        /// a status-specific message, the model becomes the new unmodified baseline, and a refresh
        /// event goes out for T.
        /// </summary>
        protected override bool postSave(Task<T> task, bool isNew)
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
                var type = typeof (T);
                var statusProperty = type.GetProperty("Status");
                // The status is read back from Model, so the message matches the value that was
                // saved.
                var status = statusProperty.GetValue(Model);
                var notificationInfo = NotificationExtension.Convert(Model, status);
                InteractionService.Success(notificationInfo.Content.ToString(), notificationInfo.Title);
                modificationChecker.SetOriginal(Model);

                EventService.GetEvent<RefreshEvent<T>>().Publish(Model);

                IsBusy = false;
                return true;
            }
        }


    }

}
