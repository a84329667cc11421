/*
 * Adds action buttons beside an auto-complete field: a tick that shows when a key value is
 * present, and buttons that ask the navigation service for list, create, edit or detail views. The
 * views come from a linked AutoComplete (TargetAutoComplete) when one is set. Otherwise they come
 * from the AutoCompleteAttribute on the property named by For in the DataContext, and KeyBinding
 * is then also bound to that property. OnApplyTemplate looks up the template parts. UpdateViews
 * shows or collapses them and runs at the end of OnApplyTemplate, on KeyBinding changes once the
 * template exists, and on each Selected event of the linked control.
 */
using FontAwesome.WPF;
using Grassland.Infrastructure;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using Microsoft.Practices.Unity;
using Grassland.Declarative;
using System.Globalization;
using System.Windows.Data;

namespace Grassland.Dynamics.Controls
{
    public class AutoCompleteExtension:Control
    {

        public static readonly DependencyProperty TargetAutoCompleteProperty= DependencyProperty.Register("TargetAutoComplete", typeof(AutoComplete), typeof(AutoCompleteExtension), new PropertyMetadata(null));
        /// <summary>
        /// Changes reach UpdateViews through KeyBndingPropertyChanged, but the binding can already
        /// be set from DataContextChanged before any template exists.
        /// </summary>
        public static readonly DependencyProperty KeyBindingProperty = DependencyProperty.Register("KeyBinding", typeof(object), typeof(AutoCompleteExtension), new PropertyMetadata(KeyBndingPropertyChanged));
        static AutoCompleteExtension()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoCompleteExtension), new FrameworkPropertyMetadata(typeof(AutoCompleteExtension)));
        }
        public AutoCompleteExtension()
        {
            // DataContext can change before or after the template is applied, so the views and key
            // binding that come from For are rebuilt on every change.
            this.DataContextChanged += AutoCompleteExtension_DataContextChanged;
        }

        private void AutoCompleteExtension_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            updateForProperty();
        }

        public AutoComplete TargetAutoComplete { get { return (AutoComplete)GetValue(TargetAutoCompleteProperty); } set { SetValue(TargetAutoCompleteProperty,value); } }
        public object KeyBinding {
            get { return GetValue(KeyBindingProperty); }
            set { SetValue(KeyBindingProperty,value); }
        }
        private static void KeyBndingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // imgTick is only assigned in OnApplyTemplate, so this guard skips the refresh while
            // template parts are unresolved; OnApplyTemplate itself calls UpdateViews afterwards.
            if ((d as AutoCompleteExtension).imgTick != null)
            {
              
                (d as AutoCompleteExtension).UpdateViews();
            }
        }
        /// <summary>
        /// Property path relative to DataContext, used both to find the AutoCompleteAttribute and
        /// as the binding path for KeyBinding.
        /// </summary>
        public string  For
        {
            get;set;
        }
        public AutoCompleteViews Views
        {
            get;set;
        }

        private ImageAwesome imgTick;
        private Button btnView;
        private Button btnCreate;
        private Button btnUpdate;
        private Button btnSelect;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            imgTick = this.Template.FindName("imgTick", this) as ImageAwesome;
            btnView = this.Template.FindName("btnView",this) as Button;
            btnCreate = this.Template.FindName("btnCreate",this) as Button;
            btnUpdate = this.Template.FindName("btnUpdate",this) as Button;
            btnSelect = this.Template.FindName("btnSelect", this) as Button;
            // With no linked AutoComplete, views and key come from For; with one, it is told it
            // has an extension, its Views are adopted, and each selection on it refreshes the
            // buttons.
            if (TargetAutoComplete==null)
            {
                updateForProperty();
              
              
            }
            else
            {
                TargetAutoComplete.HasExtension = true;
                TargetAutoComplete.Selected += TargetAutoComplete_Selected;
                Views = TargetAutoComplete.Views;

            }
            // Handlers are attached here and not in the constructor because the buttons only exist
            // once the template has been applied.
            btnCreate.Click += this.btnCreate_Click;
            btnView.Click += btnView_Click;
            btnUpdate.Click += btnUpdate_Click;
            btnSelect.Click += btnSelect_Click;
            UpdateViews();
        }

        private void updateForProperty()
        {
         
            // Both a DataContext and a non-empty For are required; otherwise Views and the
            // KeyBinding binding stay as they were.
            if (DataContext!=null&&!String.IsNullOrEmpty(For))
            {
                var paths = PropertyHelper.GetPropertyPath(DataContext, For);
                // The last member of the resolved path is the bound property; inherited attributes
                // are included and, if several match, the last one is used.
                var attribute = paths.Last().GetCustomAttributes(typeof(AutoCompleteAttribute), true).OfType<AutoCompleteAttribute>().LastOrDefault();
                if (attribute!=null)
                {
                    Views = new AutoCompleteViews
                    {
                        CreateView = attribute.CreateView,
                        DetailView = attribute.DetailView,
                        EditView = attribute.EditView,
                        ListView = attribute.ListView
                    };
                }
                // One-way binding evaluated against the current DataContext, so KeyBinding follows
                // the property without writing back, and its change callback refreshes the
                // buttons.
                this.SetBinding(KeyBindingProperty, new Binding(For) { ConverterCulture=CultureInfo.CurrentCulture, Mode=BindingMode.OneWay});
                

            }
        }

        private void TargetAutoComplete_Selected(object sender, RoutedEventArgs e)
        {
            UpdateViews();
        }

        public void UpdateViews()
        {
            // Everything starts collapsed, so each part ends up visible only if a rule below turns
            // it on.
            btnCreate.Visibility = Visibility.Collapsed;
            btnUpdate.Visibility = Visibility.Collapsed;
            btnView.Visibility = Visibility.Collapsed;
            btnSelect.Visibility = Visibility.Collapsed;
            imgTick.Visibility = Visibility.Collapsed;
            // Select needs only a list view, so it appears even when no key value is set.
            if (Views!=null&&Views.ListView!=null)
            {
                btnSelect.Visibility = Visibility.Visible;
            }
            // A key counts as set when either this control's KeyBinding or the linked control's
            // KeyBinding differs from its default; e.g. KeyBinding 0 with a linked KeyBinding of 5
            // still shows the tick and the create, edit and detail buttons.
            if ((!checkEqualDefault(KeyBinding))||(TargetAutoComplete != null && !checkEqualDefault(TargetAutoComplete.KeyBinding)))
            {
                imgTick.Visibility = Visibility.Visible;
                if (Views!=null)
                {
                    if (Views.CreateView != null)
                    {
                        btnCreate.Visibility = Visibility.Visible;
                    }
                    if (Views.EditView != null)
                    {
                        btnUpdate.Visibility = Visibility.Visible;
                    }
                    if (Views.DetailView != null)
                    {
                        btnView.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            ServiceLocator.Current.GetInstance<GrasslandNavigationService>().RequestList(Views.ListView, DisplayMode.Select);
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            var parameter = new UriQuery();
            // The linked control's key takes precedence and KeyBinding is the fallback; with
            // neither, the edit view is requested without an id parameter.
            if (TargetAutoComplete!=null&&TargetAutoComplete.KeyBinding!=null)
            {
                parameter.Add("id",TargetAutoComplete.KeyBinding.ToString());
            }
            else
            {
                if (KeyBinding != null)
                {
                    parameter.Add("id", KeyBinding.ToString());
                }
            }
            ServiceLocator.Current.GetInstance<GrasslandNavigationService>().RequestWork(Views.EditView,parameter);
        }

        private void btnView_Click(object sender, RoutedEventArgs e)
        {
            // Same id choice as the edit button, sent to the detail view instead.
            var parameter = new UriQuery();
            if (TargetAutoComplete != null && TargetAutoComplete.KeyBinding != null)
            {
                parameter.Add("id", TargetAutoComplete.KeyBinding.ToString());
            }
            else
            {
                if (KeyBinding != null)
                {
                    parameter.Add("id", KeyBinding.ToString());
                }
            }
            ServiceLocator.Current.GetInstance<GrasslandNavigationService>().RequestWork(Views.DetailView, parameter);
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            // Creating needs no existing id, so no query parameters are passed.
            ServiceLocator.Current.GetInstance<GrasslandNavigationService>().RequestWork(Views.CreateView);
        }
        /// <summary>
        /// Treats a value as unset when it equals its type's default. Value types are compared with
        /// a fresh instance of their runtime type, so a boxed int 0 or false counts as default.
        /// Strings count when null or empty, and any other reference counts only when null.
        /// </summary>
        private static bool checkEqualDefault<T>(T value)
        {
            if (value is ValueType)
            {
                object defaultValue = Activator.CreateInstance(value.GetType());
                return defaultValue.Equals(value);
            }
            else if (value != null && value is string)
            {
                return string.IsNullOrEmpty(value.ToString());
            }
            else
            {
                return value == null;
            }
        }
    }
}
