using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace Grassland.Infrastructure
{
    /// <summary>
    /// Provides a way to apply a command to an object that selects.
    /// </summary>
    public class SelectorSelectedDoubleClickCommandBehaviour : CommandBehaviorBase<Selector>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectorSelectedDoubleClickCommandBehaviour"/> class.
        /// </summary>
        /// <param name="selectableObject">The object to which to attach the behavior.</param>
        public SelectorSelectedDoubleClickCommandBehaviour(Selector selectableObject)
            : base(selectableObject)
        {
            // MouseDoubleClick fires for a double-click anywhere in the control, including empty
            // space or a scrollbar, not only on an item.
            selectableObject.MouseDoubleClick += OnMouseDoubleClick ;
        }

        private  void OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The parameter is whatever is selected at that moment, which can be null or an item
            // other than the one under the pointer.
            this.CommandParameter = this.TargetObject.SelectedItem;
            this.ExecuteCommand();
        }

     
    }

    /// <summary>
    /// Enable an Selector type of object (A <see cref="ListBox"/> for example) to expose a command that is fired when the selector is double-clicked.
    /// </summary>
    public static class SelectedDoubleClick
    {
        /// <summary>
        /// The behavior is cached per selector so that reassigning Command never adds a second
        /// MouseDoubleClick handler.
        /// </summary>
        private static readonly DependencyProperty SelectedDoubleClickCommandBehaviorProperty =
            DependencyProperty.RegisterAttached("SelectedDoubleClickCommandBehavior", typeof(SelectorSelectedDoubleClickCommandBehaviour), typeof(SelectedDoubleClick), null);

        /// <summary>
        /// Indentifies the attachted property SelectedCommand.
        /// </summary>
        /// <see cref="SetCommand"/>
        /// <see cref="GetCommand"/>
        /// <see cref="OnSetCommandCallback"/>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(SelectedDoubleClick), new PropertyMetadata(OnSetCommandCallback));


        /// <summary>
        /// Set the specifies command to the selector
        /// </summary>
        /// <param name="selector">The object that the behavior is attached.</param>
        /// <param name="command">The command to be added.</param>
        public static void SetCommand(Selector selector, ICommand command)
        {
            selector.SetValue(CommandProperty, command);
        }

        /// <summary>
        /// Gets the selector's selected command.
        /// </summary>
        /// <param name="selector">The object that the behavior is attached</param>
        /// <returns></returns>
        public static ICommand GetCommand(Selector selector)
        {
            return selector.GetValue(CommandProperty) as ICommand;
        }

        static void OnSetCommandCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = dependencyObject as Selector;
            // Non-Selector targets are ignored. A null command keeps the handler attached, with
            // nothing to run.
            if (selector != null)
                GetOrCreateBehavior(selector).Command = e.NewValue as ICommand;
        }

        private static SelectorSelectedDoubleClickCommandBehaviour GetOrCreateBehavior(Selector selector)
        {
            SelectorSelectedDoubleClickCommandBehaviour behavior = selector.GetValue(SelectedDoubleClickCommandBehaviorProperty) as SelectorSelectedDoubleClickCommandBehaviour;

            if (behavior == null)
            {
                behavior = new SelectorSelectedDoubleClickCommandBehaviour(selector);
                selector.SetValue(SelectedDoubleClickCommandBehaviorProperty, behavior);
            }
            return behavior;
        }
    }
}
