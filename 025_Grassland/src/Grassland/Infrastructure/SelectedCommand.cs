using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace Grassland.Infrastructure
{
    /// <summary>
    /// Provides a way to apply a command to an object that selects.
    /// </summary>
    public class SelectorSelectedCommandBehavior : CommandBehaviorBase<Selector>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectorSelectedCommandBehavior"/> class.
        /// </summary>
        /// <param name="selectableObject">The object to which to attach the behavior.</param>
        public SelectorSelectedCommandBehavior(Selector selectableObject)
            : base(selectableObject)
        {
            // The handler stays subscribed for the selector's lifetime. Changing Command reuses
            // this behavior rather than creating another one.
            selectableObject.SelectionChanged += OnSelectionChanged;
        }

        void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The command runs on every selection change, including changes made in code and
            // clearing the selection, when the parameter is null.
            CommandParameter = TargetObject.SelectedItem;
            // SelectionChanged bubbles, so a nested selector such as a ComboBox in an item
            // template also triggers this with the outer selector's SelectedItem.
            this.ExecuteCommand();
        }
    }

    /// <summary>
    /// Enable an Selector type of object (A <see cref="ListBox"/> for example) to expose a command that is fired when an item is selected.
    /// </summary>
    public static class Selected
    {
        /// <summary>
        /// The behavior is cached per selector so that setting Command again does not subscribe
        /// SelectionChanged a second time.
        /// </summary>
        private static readonly DependencyProperty SelectedCommandBehaviorProperty =
            DependencyProperty.RegisterAttached("SelectedCommandBehavior", typeof(SelectorSelectedCommandBehavior), typeof(Selected), null);

        /// <summary>
        /// Indentifies the attachted property SelectedCommand.
        /// </summary>
        /// <see cref="SetCommand"/>
        /// <see cref="GetCommand"/>
        /// <see cref="OnSetCommandCallback"/>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(Selected), new PropertyMetadata(OnSetCommandCallback));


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
            // Targets that are not Selectors are silently ignored. Setting Command to null keeps
            // the behavior and its handler, just with no command.
            if (selector != null)
                GetOrCreateBehavior(selector).Command = e.NewValue as ICommand;
        }

        private static SelectorSelectedCommandBehavior GetOrCreateBehavior(Selector selector)
        {
            SelectorSelectedCommandBehavior behavior = selector.GetValue(SelectedCommandBehaviorProperty) as SelectorSelectedCommandBehavior;

            if (behavior == null)
            {
                behavior = new SelectorSelectedCommandBehavior(selector);
                selector.SetValue(SelectedCommandBehaviorProperty, behavior);
            }
            return behavior;
        }
    }
}
