/*
 * Generic base for a view model that holds an observable collection of child lines. It exposes add
 * and remove commands for that collection. Subclasses supply the actual adding and may restrict
 * when it is allowed. Removing takes the line given as the command parameter out of Lines.
 */
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.Generic;
using System.Windows.Input;

namespace Grassland.MRP.Applications
{
    public class ChildLinesVM<T> : NotificationObject
    {
        private DelegateCommand addCommand;
        private DelegateCommand<T> removeCommand;

        public System.Collections.ObjectModel.ObservableCollection<T> Lines
        {
            get;
            set;
        }

        public T SelectedLine
        {
            get;
            set;
        }

        public ChildLinesVM()
        {
            this.Lines = new System.Collections.ObjectModel.ObservableCollection<T>();
        }

        public ICommand AddCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding gets the
                // same instance.
                return addCommand ?? (addCommand = new DelegateCommand(add, canAdd));
            }
        }

        /// <summary>
        /// Does nothing by default, so AddCommand has no effect unless a subclass overrides this.
        /// </summary>
        protected virtual void add()
        {
        }

        protected virtual bool canAdd()
        {
            return true;
        }

        public ICommand RemoveCommand
        {
            get
            {
                return removeCommand ?? (removeCommand = new DelegateCommand<T>(Remove, CanRemove));
            }
        }

        protected virtual void Remove(T item)
        {
            Lines.Remove(item);
        }

        /// <summary>
        /// A null parameter, such as no selected line, disables removal.
        /// </summary>
        protected bool CanRemove(T item)
        {
            return item != null;
        }
    }
}
