// Stand-in for MaterialDesignThemes.Wpf's DialogHost: a content control that lays a dialog over its
// content. DialogHost.Show finds the loaded host with the given Identifier, shows the dialog, hands
// the opened handler a session, and completes with the value the dialog is closed with (through
// DialogSession.Close or CloseDialogCommand from inside the dialog).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Stub of the library's dialog host: Show finds the one loaded host with a matching
    /// Identifier, which shows the content over its own content, passes the opened handler a
    /// session, and completes its task with the value the session is closed with.
    /// </summary>
    public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);

    public class DialogOpenedEventArgs : EventArgs
    {
        public DialogOpenedEventArgs(DialogSession session)
        {
            Session = session;
        }

        public DialogSession Session { get; private set; }
    }

    public class DialogSession
    {
        private readonly DialogHost owner;

        internal DialogSession(DialogHost owner)
        {
            this.owner = owner;
        }

        public bool IsEnded { get; internal set; }

        public void Close()
        {
            Close(null);
        }

        public void Close(object parameter)
        {
            if (IsEnded) throw new InvalidOperationException("Dialog session has ended.");
            owner.End(this, parameter);
        }
    }

    public class DialogHost : ContentControl
    {
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand("CloseDialog", typeof(DialogHost));

        public static readonly DependencyProperty IdentifierProperty = DependencyProperty.Register(
            "Identifier", typeof(object), typeof(DialogHost));
        /// <summary>
        /// Unlike the library, where setting IsOpen to false closes an open dialog, this stub has
        /// no change callback, so setting it directly leaves the session open and the task pending.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(DialogHost));
        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            "DialogContent", typeof(object), typeof(DialogHost));

        private static readonly List<DialogHost> LoadedInstances = new List<DialogHost>();

        private DialogSession session;
        private TaskCompletionSource<object> result;

        public DialogHost()
        {
            Loaded += (s, e) => LoadedInstances.Add(this);
            Unloaded += (s, e) => LoadedInstances.Remove(this);
            CommandBindings.Add(new CommandBinding(CloseDialogCommand,
                (s, e) => session.Close(e.Parameter), (s, e) => e.CanExecute = session != null));

            // Content underneath, the dialog over it while open.
            var grid = new FrameworkElementFactory(typeof(Grid));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            grid.AppendChild(content);
            var dialog = new FrameworkElementFactory(typeof(ContentPresenter));
            dialog.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("DialogContent") { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            dialog.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("IsOpen")
            {
                RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            grid.AppendChild(dialog);
            Template = new ControlTemplate(typeof(DialogHost)) { VisualTree = grid };
        }

        public object Identifier
        {
            get { return GetValue(IdentifierProperty); }
            set { SetValue(IdentifierProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public object DialogContent
        {
            get { return GetValue(DialogContentProperty); }
            set { SetValue(DialogContentProperty, value); }
        }

        public static Task<object> Show(object content, object dialogIdentifier, DialogOpenedEventHandler openedEventHandler)
        {
            var hosts = LoadedInstances.Where(h => Equals(h.Identifier, dialogIdentifier)).ToList();
            if (hosts.Count == 0)
                throw new InvalidOperationException("No loaded DialogHost has an Identifier matching the dialogIdentifier argument.");
            if (hosts.Count > 1)
                throw new InvalidOperationException("Multiple loaded DialogHosts have an Identifier matching the dialogIdentifier argument.");
            return hosts[0].ShowDialog(content, openedEventHandler);
        }

        private Task<object> ShowDialog(object content, DialogOpenedEventHandler openedEventHandler)
        {
            if (session != null) throw new InvalidOperationException("DialogHost is already open.");
            session = new DialogSession(this);
            result = new TaskCompletionSource<object>();
            var task = result.Task;
            DialogContent = content;
            IsOpen = true;
            if (openedEventHandler != null)
                openedEventHandler(this, new DialogOpenedEventArgs(session));
            return task;
        }

        /// <summary>
        /// Ending cannot be cancelled here, because this stub raises no closing event.
        /// </summary>
        internal void End(DialogSession ending, object parameter)
        {
            if (ending != session) return;
            session.IsEnded = true;
            session = null;
            IsOpen = false;
            DialogContent = null;
            result.TrySetResult(parameter);
        }
    }
}
