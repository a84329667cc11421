// Stand-in for Prism 4: DelegateCommand and DelegateCommand<T>, commands that run the delegates
// they are given. CanExecuteChanged is raised on the synchronization context the command was made
// on (the UI thread for view models), whichever thread calls RaiseCanExecuteChanged.
using System;
using System.Threading;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        protected DelegateCommandBase(Action<object> execute, Func<object, bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Handlers are held by strong references here, while Prism 4's DelegateCommandBase keeps
        /// them through weak references.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            if (context != null && context != SynchronizationContext.Current)
                context.Post(_ => OnCanExecuteChanged(), null);
            else
                OnCanExecuteChanged();
        }

        protected virtual void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter) => CanExecuteCore(parameter);

        void ICommand.Execute(object parameter) => execute(parameter);

        protected bool CanExecuteCore(object parameter) => canExecute == null || canExecute(parameter);

        protected void ExecuteCore(object parameter) => execute(parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        public DelegateCommand(Action executeMethod) : this(executeMethod, null) { }

        /// <summary>
        /// A null canExecuteMethod means the command can always execute here, while Prism throws
        /// ArgumentNullException for it.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(_ => executeMethod(), canExecuteMethod == null ? (Func<object, bool>)null : _ => canExecuteMethod())
        {
            if (executeMethod == null) throw new ArgumentNullException(nameof(executeMethod));
        }

        public bool CanExecute() => CanExecuteCore(null);

        public void Execute() => ExecuteCore(null);
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, null) { }

        /// <summary>
        /// Any T is accepted here, while Prism's constructor rejects a non-nullable value type for
        /// T.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(p => executeMethod((T)p), canExecuteMethod == null ? (Func<object, bool>)null : p => canExecuteMethod((T)p))
        {
            if (executeMethod == null) throw new ArgumentNullException(nameof(executeMethod));
        }

        public bool CanExecute(T parameter) => CanExecuteCore(parameter);

        public void Execute(T parameter) => ExecuteCore(parameter);
    }
}
