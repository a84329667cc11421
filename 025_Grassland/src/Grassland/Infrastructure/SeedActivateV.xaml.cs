/*
 * A seed control with two buttons, noseed and activated, that both run the bound Command with
 * CommandParameter when clicked. ActivationLog decides what shows. Each time it changes,
 * RefreshLog either shows activated, with the log as its tooltip plus an edit hint, or hides it
 * when the log is null or empty. The constructor wires both clicks and starts with activated
 * hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Grassland.Infrastructure
{
    public partial class SeedActivateV : UserControl
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(SeedActivateV), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(SeedActivateV), new UIPropertyMetadata(null));
        /// <summary>
        /// Only this property has a change callback. Its default is null, so activated stays hidden
        /// until a non-empty log is set.
        /// </summary>
        public static readonly DependencyProperty ActivationLogProperty = DependencyProperty.Register("ActivationLog", typeof(string), typeof(SeedActivateV), new PropertyMetadata(propertyChanged));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        public Object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public string ActivationLog
        {
            get { return (string)this.GetValue(ActivationLogProperty); }
            set { SetValue(ActivationLogProperty, value); }
        }


        private static void propertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var v = sender as SeedActivateV;
            v.RefreshLog();
        }


        public SeedActivateV()
        {
            InitializeComponent();
            noseed.Click += button_Click;
            activated.Click += button_Click;
            activated.Visibility = Visibility.Hidden;
            noseed.ToolTip = "Click to add seed";
        }

        /// <summary>
        /// Both buttons share this handler. With no Command set, a click does nothing.
        /// </summary>
        void button_Click(object sender, RoutedEventArgs e)
        {
            if (Command != null) Command.Execute(CommandParameter);
        }

        void RefreshLog()
        {
            if (!string.IsNullOrEmpty(this.ActivationLog))
            {
                activated.Visibility = Visibility.Visible;
                // ToolTip is typed object, so each += joins its string form with the new text. For
                // example, the log "Seeded" becomes "Seeded", a blank line, then "Click to edit
                // seed".
                activated.ToolTip = ActivationLog;
                activated.ToolTip += System.Environment.NewLine;
                activated.ToolTip += System.Environment.NewLine;
                activated.ToolTip += "Click to edit seed";
            }
            else
            {
                activated.Visibility = Visibility.Hidden;
            }
        }
    }
}
