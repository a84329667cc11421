// Stand-in for Prism 4: CommandBehaviorBase<T>, the base of the project's behaviours that run a
// command from a control's event. It keeps the control's IsEnabled in step with the command's
// CanExecute and holds the control only weakly.
using System;
using System.Windows;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class CommandBehaviorBase<T> where T : UIElement
    {
        private readonly WeakReference targetObject;
        private ICommand command;
        private object commandParameter;

        public CommandBehaviorBase(T targetObject)
        {
            this.targetObject = new WeakReference(targetObject);
        }

        protected T TargetObject => targetObject.Target as T;

        public ICommand Command
        {
            get { return command; }
            set
            {
                if (command != null) command.CanExecuteChanged -= CommandCanExecuteChanged;
                command = value;
                if (command != null) command.CanExecuteChanged += CommandCanExecuteChanged;
                UpdateEnabledState();
            }
        }

        public object CommandParameter
        {
            get { return commandParameter; }
            set
            {
                commandParameter = value;
                UpdateEnabledState();
            }
        }

        protected virtual void UpdateEnabledState()
        {
            var target = TargetObject;
            if (target == null)
            {
                // The control is gone: stop listening to the command.
                if (command != null) command.CanExecuteChanged -= CommandCanExecuteChanged;
                command = null;
            }
            else if (command != null)
            {
                target.IsEnabled = command.CanExecute(commandParameter);
            }
        }

        protected virtual void ExecuteCommand()
        {
            if (command != null) command.Execute(commandParameter);
        }

        private void CommandCanExecuteChanged(object sender, EventArgs e) => UpdateEnabledState();
    }
}
