/*
 * Keeps an observable list of child lines and exposes add and remove commands over it. Adding does
 * nothing unless a subclass overrides add and canAdd.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Microsoft.Practices.Prism.ViewModel;

using Grassland.Applications;
using Grassland.Infrastructure;

namespace Grassland.Applications
{
    public class ChildLinesVM<T> : NotificationObject
    {
        #region Default Data
        public ObservableCollection<T> Lines
        {
            get;
            set;
        }

        public T SelectedLine
        {
            get;
            set;
        }
        #endregion
        #region Command

        public ChildLinesVM()
        {
            Lines = new ObservableCollection<T>();
        }

        DelegateCommand addCommand;

        public System.Windows.Input.ICommand AddCommand
        {
            get
            {
                // Created on first access and cached, so bindings always receive the same command
                // instance.
                return addCommand ?? (addCommand = new DelegateCommand(add, canAdd));
            }
        }

        protected virtual void add()
        {

        }

        protected virtual bool canAdd()
        {
            return true;
        }

        DelegateCommand<T> removeCommand;

        public System.Windows.Input.ICommand RemoveCommand
        {
            get
            {
                return removeCommand ?? (removeCommand =
                                         new DelegateCommand<T>(Remove, CanRemove));
            }
        }

        /// <summary>
        /// Removing an item that is not in Lines changes nothing, because
        /// ObservableCollection.Remove just returns false.
        /// </summary>
        protected virtual void Remove(T item)
        {
            Lines.Remove(item);
        }

        protected bool CanRemove(T item)
        {
            // Blocks removal when the command parameter is null.
            return item != null;
        }
        #endregion
    }
}
