/*
 * Lets XAML attach an ICommand to a MultiSelector such as a DataGrid, and runs that command with
 * the current SelectedItems whenever the selection changes. The first time Command is set, a
 * behavior is created and stored in a private attached property, and it receives the command.
 * Later sets reuse that stored behavior and only replace its command.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace Grassland.Applications
{
    /// <summary>
    /// Runs a command with the selector's SelectedItems each time its selection changes.
    /// </summary>
    public class MultiSelectorSelectedCommandBehavior : CommandBehaviorBase<MultiSelector>
    {
        public MultiSelectorSelectedCommandBehavior(MultiSelector selector)
            : base(selector)
        {
            // The handler is subscribed once, when the behavior is built. It passes the selector's
            // own SelectedItems collection as it stands at each change.
            selector.SelectionChanged += (sender, e) =>
            {
                CommandParameter = TargetObject.SelectedItems;
                ExecuteCommand();
            };
        }
    }

    /// <summary>
    /// The attached Command of a multi-selector (a DataGrid), as Selected is for a selector.
    /// </summary>
    public static class MultiSelected
    {
        private static readonly DependencyProperty BehaviorProperty =
            DependencyProperty.RegisterAttached("MultiSelectedCommandBehavior", typeof(MultiSelectorSelectedCommandBehavior), typeof(MultiSelected), null);

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(MultiSelected), new PropertyMetadata(onSetCommand));

        public static void SetCommand(MultiSelector selector, ICommand command)
        {
            selector.SetValue(CommandProperty, command);
        }

        public static ICommand GetCommand(MultiSelector selector)
        {
            return selector.GetValue(CommandProperty) as ICommand;
        }

        private static void onSetCommand(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = d as MultiSelector;
            if (selector == null)
                return;
            // Reusing the stored behavior stops a second set from subscribing another
            // SelectionChanged handler. Setting null keeps the behavior but leaves it without a
            // command.
            var behavior = selector.GetValue(BehaviorProperty) as MultiSelectorSelectedCommandBehavior;
            if (behavior == null)
            {
                behavior = new MultiSelectorSelectedCommandBehavior(selector);
                selector.SetValue(BehaviorProperty, behavior);
            }
            behavior.Command = e.NewValue as ICommand;
        }
    }
}
