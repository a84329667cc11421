/*
 * Builds WPF editor and read-only display controls for one property of a data object, named by a
 * binding path, and picks the control and format from the property's type and attributes.
 * generateEditorContent resolves the property and reads its UIHint, DataType, validation, Template
 * and Display attributes. A MetadataType class with a matching property supplies some of these
 * instead. It then wraps a styled, bound control in a ContentControl. GenerateDisplayBinding
 * returns only a one-way binding and an alignment. generateDisplayContent binds a supplied
 * TextBox, or returns a separate control: a template control, or a hyperlink for an Id property
 * whose entity can be navigated. Styles are found by key through the supplied control's
 * FindResource, so those keys must resolve from that control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using Grassland.Foundation;
using Grassland.Declarative;
using System.Windows.Data;
using System.Windows.Input;
using Grassland.Foundation.Annotations;
using Grassland.Infrastructure;
using FontAwesome.WPF;
using System.Windows.Documents;
using System.Globalization;
using System.Threading;

namespace Grassland.Dynamics.Controls
{
    /// <summary>
    /// Holds no fields, so one instance can build editors and displays for any number of
    /// properties; every call creates new controls and bindings.
    /// </summary>
    public class ContentGenerator
    {
        /// <summary>
        /// Returns a ContentControl wrapping the chosen editor. When propInfo is given, it replaces
        /// the resolved path for all attribute and type lookups, but the binding still uses For. A
        /// null DataContext or For gives a plain styled TextBox that shows For, and it is empty
        /// when For is null.
        /// </summary>
        public ContentControl generateEditorContent(object DataContext, string For, Control control, PropertyInfo propInfo) {
            ContentControl result = new ContentControl();
            if (DataContext != null && For != null) {
                try {
                    // The path is resolved even when propInfo is supplied, so an exception here
                    // still ends in the catch fallback.
                    var pathes = PropertyHelper.GetPropertyPath(DataContext, For);
                    if (propInfo != null) {
                        pathes = new PropertyInfo[] { propInfo };
                    }
                    // The binding path is For itself, so the editor reads and writes through the
                    // whole dotted path relative to the inherited DataContext.
                    Binding binding = new Binding(For);
                    var uiHintAttrs = pathes.Last().GetCustomAttributes(typeof(UIHintAttribute), true).OfType<UIHintAttribute>();
                    // MetadataType is read from the class that declares the final property, not
                    // from the runtime type of DataContext.
                    var metadataAttrs = pathes.Last().DeclaringType.GetCustomAttributes(typeof(MetadataTypeAttribute), true).OfType<MetadataTypeAttribute>();
                    var dataTypeAttrs = pathes.Last().GetCustomAttributes(typeof(DataTypeAttribute), true).OfType<DataTypeAttribute>().ToList();
                    var validationAttrs = pathes.Last().GetCustomAttributes(typeof(ValidationAttribute), true).OfType<ValidationAttribute>().ToList();
                    validationAttrs.AddRange(pathes.Last().GetCustomAttributes(typeof(RequiredAttribute), true).OfType<ValidationAttribute>().ToList());
                    var templateAttrs = pathes.Last().GetCustomAttributes(typeof(TemplateAttribute), true).OfType<TemplateAttribute>().ToList();
                    var displayAttrs = pathes.Last().GetCustomAttributes(typeof(DisplayAttribute), true).OfType<DisplayAttribute>().ToList();
                    // A Template attribute overrides everything below, including the metadata
                    // class. The last one's EditorKey selects the control. The early return skips
                    // the KeyDown hook and the IsTabStop setting at the end.
                    if (templateAttrs.Any()) {
                        result.Content = DynamicControlTemplateStore.Instance.RetrieveControl(templateAttrs.Last().EditorKey, GenerationType.Edit);
                        return result;
                    }
                    // Only the first MetadataType is used. When it has a property of the same
                    // name, its DataType, validation and Display attributes replace the ones found
                    // on the real property instead of merging with them. UIHint and Template still
                    // come only from the real property.
                    if (metadataAttrs.Any()) {
                        MetadataTypeAttribute metadataAttr = metadataAttrs.First();
                        PropertyInfo prop = metadataAttr.MetadataClassType.GetProperty(pathes.Last().Name);
                        if (prop != null) {
                            dataTypeAttrs = prop.GetCustomAttributes(typeof(DataTypeAttribute), true).OfType<DataTypeAttribute>().ToList();
                            validationAttrs = prop.GetCustomAttributes(typeof(ValidationAttribute), true).OfType<ValidationAttribute>().ToList();
                            validationAttrs.AddRange(prop.GetCustomAttributes(typeof(RequiredAttribute), true).OfType<ValidationAttribute>().ToList());
                            displayAttrs = prop.GetCustomAttributes(typeof(DisplayAttribute), true).OfType<DisplayAttribute>().ToList();
                        }
                    }
                    // Any validation attribute makes the binding push each keystroke to the source
                    // and report IDataErrorInfo errors. Properties without one keep the target
                    // property's default update trigger.
                    if (validationAttrs.Any()) {
                        binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                        binding.ValidatesOnDataErrors = true;
                    }
                    // A property declared as object takes the runtime type of its current value,
                    // so a boxed decimal gets a decimal editor. If the value is null, or the type
                    // matches none of the branches below (for example Guid), the wrapper is left
                    // with no content.
                    Type propType = pathes.Last().PropertyType;
                    if (propType == typeof(object)) {
                        Object v = PropertyHelper.RetrieveValueFromPropertyPath(pathes, DataContext);
                        if (v != null) {
                            propType = v.GetType();
                        }
                    }
                    // Nullable<T> is unwrapped so int? gets the int editor. The flag only decides
                    // the key of an inserted header item: null for int?, and 0 from GetDefault for
                    // int.
                    bool nullable = false;
                    if (propType.IsGenericType && propType.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                        propType = propType.GetGenericArguments()[0];
                        nullable = true;
                    }
                    // The Selection hint is checked before any type test, so it overrides the
                    // type. ControlParameters["Type"] must hold a Type. It picks the
                    // ICollectionService<T> resolved from the ServiceLocator, and GetCollection is
                    // invoked by reflection with a null query and null included properties.
                    if (uiHintAttrs.Any(x => x.UIHint == "Selection")) {
                        Style defaultComboBoxStyle = (Style)control.FindResource("formComboBox");
                        ComboBox comboBox = new ComboBox() { Style = defaultComboBoxStyle };
                        comboBox.SetBinding(ComboBox.SelectedValueProperty, binding);
                        result.Content = comboBox;
                        var uiHintAttr = uiHintAttrs.Last();
                        Type servicetype = typeof(ICollectionService<>).MakeGenericType((Type)uiHintAttr.ControlParameters["Type"]);
                        object service = ServiceLocator.Current.GetInstance(servicetype);
                        MethodInfo method = servicetype.GetMethod("GetCollection");
                        String query = null;
                        String[] includedProperties = null;
                        // The result is cast with as. If it is not an
                        // IEnumerable<GrasslandEntity>, ToList receives null and throws, and the
                        // catch replaces the combo box with the fallback TextBox.
                        var items = method.Invoke(service, new object[] { query, includedProperties }) as IEnumerable<GrasslandEntity>;
                        var itemList = items.ToList();
                        // Items are filled only when both Key and Value parameters exist and the
                        // collection is not empty. Otherwise the combo box stays bound but has no
                        // items.
                        if (uiHintAttr.ControlParameters.ContainsKey("Key") && uiHintAttr.ControlParameters.ContainsKey("Value") && itemList.Any()) {

                            // Both property names are looked up on the first item's runtime type,
                            // so every item is read through those same PropertyInfo objects.
                            Type entityType = itemList.First().GetType();
                            String pKeyName = uiHintAttr.ControlParameters["Key"].ToString();
                            String pValueName = uiHintAttr.ControlParameters["Value"].ToString();
                            PropertyInfo pKey = entityType.GetProperty(pKeyName);
                            PropertyInfo pValue = entityType.GetProperty(pValueName);
                            // OfType<Object> turns the anonymous Key/Value items into a
                            // List<object>. This lets the header item, which is a different
                            // anonymous type, be inserted into the same list.
                            var dict = itemList.Select(x => new {
                                Key = pKey.GetValue(x, null),
                                Value = pValue.GetValue(x, null)
                            }).OfType<Object>().ToList();
                            if (uiHintAttr.ControlParameters.ContainsKey("Header")) {
                                // The header becomes the first entry, and selecting it writes its
                                // key back to the source. For example, a non-nullable int property
                                // with Header "Choose" gets {Key = 0, Value = "Choose"}, while
                                // int? gets a null key.
                                dict.Insert(0, new { Key = nullable ? null : GetDefault(propType), Value = uiHintAttr.ControlParameters["Header"].ToString() });
                            }
                            // SelectedValuePath ties the bound value to each item's Key, while
                            // DisplayMemberPath shows its Value.
                            comboBox.ItemsSource = dict;
                            comboBox.SelectedValuePath = "Key";
                            comboBox.DisplayMemberPath = "Value";
                        }
                    } else if (propType == typeof(String)) {
                        // Only the last Display attribute counts. A non-empty Description switches
                        // to a WatermarkTextBox that shows that text as its watermark.
                        if (displayAttrs.Count == 0 || String.IsNullOrEmpty(displayAttrs.Last().Description)) {
                            Style defaultTextBoxStyle = (Style)control.FindResource("formTextBox");
                            var tb = new TextBox();
                            tb.SetBinding(TextBox.TextProperty, binding);
                            // With MultilineText, Enter inserts a new line. Because AcceptsReturn
                            // is true, editorInput_KeyDown also leaves focus in place.
                            if (dataTypeAttrs.Any(x => x.DataType == DataType.MultilineText)) {
                                tb.AcceptsReturn = true;
                                tb.TextWrapping = TextWrapping.Wrap;
                                tb.VerticalAlignment = VerticalAlignment.Stretch;
                            }
                            // The style is assigned after the multiline settings. Those local
                            // values take precedence over any setters in the style.
                            tb.Style = defaultTextBoxStyle;
                            result.Content = tb;
                        } else {
                            Style defaultTextBoxStyle = (Style)control.FindResource("formWatermarkTextBox");
                            var tb = new WatermarkTextBox();
                            tb.SetBinding(TextBox.TextProperty, binding);
                            tb.Watermark = displayAttrs.Last().Description;
                            // In the watermark branch, the multiline case never assigns
                            // formWatermarkTextBox. Only the single-line case gets that style, and
                            // the multiline one also stretches its content.
                            if (dataTypeAttrs.Any(x => x.DataType == DataType.MultilineText)) {
                                tb.AcceptsReturn = true;
                                tb.TextWrapping = TextWrapping.Wrap;
                                tb.VerticalAlignment = VerticalAlignment.Stretch;
                                tb.VerticalContentAlignment = VerticalAlignment.Stretch;
                            } else {
                                tb.Style = defaultTextBoxStyle;
                            }
                            result.Content = tb;
                        }
                    } else if (propType == typeof(DateTime)) {
                        // Precedence is a DateTime hint or DataType.DateTime first, then
                        // DataType.Time, then a date-only DatePicker. A property marked both
                        // DateTime and Time therefore gets a DateTimePicker.
                        if (uiHintAttrs.Any(x => x.UIHint == "DateTime")
                            || dataTypeAttrs.Any(x => x.DataType == DataType.DateTime)) {
                            Style defaultDateTimeStyle = (Style)control.FindResource("formDateTimePicker");
                            DateTimePicker dtp = new DateTimePicker() { Style = defaultDateTimeStyle };
                            dtp.SetBinding(DateTimePicker.ValueProperty, binding);
                            result.Content = dtp;
                        } else if (dataTypeAttrs.Any(x => x.DataType == DataType.Time)) {
                            Style defaultTimeStyle = (Style)control.FindResource("formTimePicker");
                            TimePicker tp = new TimePicker() { Style = defaultTimeStyle };
                            tp.SetBinding(TimePicker.ValueProperty, binding);
                            result.Content = tp;
                        } else {
                            Style defaultDateStyle = (Style)control.FindResource("formDatePicker");
                            DatePicker dp = new DatePicker() { Style = defaultDateStyle };
                            dp.SetBinding(DatePicker.SelectedDateProperty, binding);
                            result.Content = dp;
                        }
                    } else if (propType == typeof(Decimal)) {
                        // Current-culture conversion is set only for the decimal editors, so text
                        // is parsed and shown with the user's decimal separator.
                        binding.ConverterCulture = CultureInfo.CurrentCulture;
                        // The Calculator hint gives a CalculatorUpDown bound through
                        // DecimalUpDown.ValueProperty. Otherwise a plain DecimalUpDown is used,
                        // with the same formatting rules.
                        if (uiHintAttrs.Any(x => x.UIHint == "Calculator")) {
                            Style defaultUpDownStyle = (Style)control.FindResource("formCalculatorUpDown");
                            CalculatorUpDown calculatorUpDown = new CalculatorUpDown() { Style = defaultUpDownStyle };
                            calculatorUpDown.SetBinding(DecimalUpDown.ValueProperty, binding);
                            // Currency takes precedence over StringFormat. "c" is the standard
                            // currency format of the current culture. A StringFormat hint needs a
                            // "Format" control parameter, and the last such hint wins.
                            if (uiHintAttrs.Any(x => x.UIHint == "Currency")) {
                                calculatorUpDown.FormatString = "c";
                            } else if (uiHintAttrs.Any(x => x.UIHint == "StringFormat")) {
                                calculatorUpDown.FormatString = uiHintAttrs.Last(x => x.UIHint == "StringFormat").ControlParameters["Format"].ToString();
                            }
                            result.Content = calculatorUpDown;
                        } else {
                            Style defaultUpDownStyle = (Style)control.FindResource("formDecimalUpDown");
                            DecimalUpDown decimalUpDown = new DecimalUpDown() { Style = defaultUpDownStyle };
                            decimalUpDown.SetBinding(DecimalUpDown.ValueProperty, binding);
                            if (uiHintAttrs.Any(x => x.UIHint == "Currency")) {
                                decimalUpDown.FormatString = "c";
                            } else if (uiHintAttrs.Any(x => x.UIHint == "StringFormat")) {
                                decimalUpDown.FormatString = uiHintAttrs.Last(x => x.UIHint == "StringFormat").ControlParameters["Format"].ToString();
                            }
                            result.Content = decimalUpDown;
                        }
                    } else if (propType == typeof(int)) {
                        // The IntegerUpDown becomes the content first. The navigator block below
                        // replaces it with a combo box when a matching entity property is found.
                        Style defaultUpDownStyle = (Style)control.FindResource("formIntegerUpDown");
                        IntegerUpDown integerUpDown = new IntegerUpDown() { Style = defaultUpDownStyle };
                        integerUpDown.SetBinding(IntegerUpDown.ValueProperty, binding);
                        result.Content = integerUpDown;
                        // Generating navigator
                        if (DataContext != null && pathes.Any() && pathes.Last().Name.EndsWith("Id")) {
                            var type = DataContext.GetType();
                            if (pathes.Count() > 1) {
                                type = pathes[pathes.Count() - 2].PropertyType;
                            }
                            String entityName = pathes.Last().Name.Substring(0, pathes.Last().Name.Count() - 2);
                            // On a match, the IntegerUpDown is discarded. Items come from the
                            // ICollectionService of the navigation property's declared type,
                            // queried the same way as in the Selection branch.
                            if (type.GetProperties().Select(x => x.Name).Contains(entityName)) {
                                PropertyInfo entityProp = type.GetProperties().First(x => x.Name == entityName);
                                // Here any last UIHint is taken, and its UIHint text itself
                                // becomes the header label. For example, [UIHint("(none)")] on a
                                // non-nullable int CustomerId inserts {Key = 0, Value = "(none)"}.
                                var uiHintAttr = uiHintAttrs.LastOrDefault();
                                Style defaultComboBoxStyle = (Style)control.FindResource("formComboBox");
                                ComboBox comboBox = new ComboBox() { Style = defaultComboBoxStyle };
                                comboBox.SetBinding(ComboBox.SelectedValueProperty, binding);
                                result.Content = comboBox;
                                Type servicetype = typeof(ICollectionService<>).MakeGenericType(entityProp.PropertyType);
                                object service = ServiceLocator.Current.GetInstance(servicetype);
                                MethodInfo method = servicetype.GetMethod("GetCollection");
                                String query = null;
                                String[] includedProperties = null;
                                var items = method.Invoke(service, new object[] { query, includedProperties }) as IEnumerable<GrasslandEntity>;
                                var itemList = items.ToList();
                                // An empty collection leaves the combo box bound but without
                                // items.
                                if (itemList.Any()) {

                                    Type entityType = itemList.First().GetType();
                                    PropertyInfo pValue = ItemIdentifierHelper.GetIdentitierFromType(entityProp.PropertyType);
                                    // The stored key is always read from the entity's "Id"
                                    // property. The shown text comes from the identifier property
                                    // reported for the entity type, or its ToString() when it
                                    // reports none, as ItemIdentifierHelper names such an item.
                                    PropertyInfo pKey = entityType.GetProperty("Id");
                                    var dict = itemList.Select(x => new {
                                        Key = pKey.GetValue(x, null),
                                        Value = pValue != null ? pValue.GetValue(x, null) : x.ToString()
                                    }).OfType<Object>().ToList();
                                    if (uiHintAttr != null && !String.IsNullOrEmpty(uiHintAttr.UIHint)) {
                                        dict.Insert(0, new { Key = nullable ? null : GetDefault(propType), Value = uiHintAttr.UIHint });
                                    }
                                    comboBox.ItemsSource = dict;
                                    comboBox.SelectedValuePath = "Key";
                                    comboBox.DisplayMemberPath = "Value";
                                    // ManyAttribute on the Id property makes the combo box
                                    // editable, so text can be typed into it.
                                    var manyAttr = pathes.Last().GetCustomAttribute<ManyAttribute>();
                                    if (manyAttr != null) {
                                        comboBox.IsEditable = true;
                                    }
                                }
                            }
                        }
                    } else if (propType == typeof(Double)) {
                        // Double has no Currency handling and no culture setting. Only a
                        // StringFormat hint changes its format.
                        Style defaultUpDownStyle = (Style)control.FindResource("formDoubleUpDown");
                        DoubleUpDown doubleUpDown = new DoubleUpDown() { Style = defaultUpDownStyle };
                        doubleUpDown.SetBinding(DoubleUpDown.ValueProperty, binding);
                        if (uiHintAttrs.Any(x => x.UIHint == "StringFormat")) {
                            doubleUpDown.FormatString = uiHintAttrs.Last(x => x.UIHint == "StringFormat").ControlParameters["Format"].ToString();
                        }
                        result.Content = doubleUpDown;
                    } else if (propType == typeof(Boolean)) {
                        // The check box carries its own caption, the property's display name from
                        // DisplayNameHelper, because a Boolean editor shows its label beside the
                        // box.
                        Style defaultCheckBoxStyle = (Style)control.FindResource("formCheckBox");
                        var tb = new CheckBox() { Style = defaultCheckBoxStyle };
                        tb.SetBinding(CheckBox.IsCheckedProperty, binding);
                        tb.Content = DisplayNameHelper.GetDisplayName(pathes.Last());
                        result.Content = tb;
                    } else if (propType.BaseType == typeof(Enum)) {
                        if (uiHintAttrs.Any() && uiHintAttrs.Last().UIHint == "Radio") {
                            Style defaultListBoxStyle = (Style)control.FindResource("formRadioButtonList");
                            ListBox listBox = new ListBox() { Style = defaultListBoxStyle };
                            listBox.SetBinding(ListBox.SelectedValueProperty, binding);
                            result.Content = listBox;
                            var itemList = propType.GetValueDescription();
                            listBox.ItemsSource = itemList;
                            listBox.SelectedValuePath = "Key";
                            listBox.DisplayMemberPath = "Value";
                        } else {
                            Style defaultComboBoxStyle = (Style)control.FindResource("formComboBox");
                            ComboBox comboBox = new ComboBox() { Style = defaultComboBoxStyle };
                            comboBox.SetBinding(ComboBox.SelectedValueProperty, binding);
                            result.Content = comboBox;
                            var itemList = propType.GetValueDescription(uiHintAttrs.Select(x => x.UIHint).LastOrDefault());
                            comboBox.ItemsSource = itemList;
                            comboBox.SelectedValuePath = "Key";
                            comboBox.DisplayMemberPath = "Value";
                        }
                    }
                } catch (Exception exc) {
                    Style defaultTextBoxStyle = (Style)control.FindResource("formTextBox");
                    var tb = new TextBox() { Style = defaultTextBoxStyle };
                    tb.Text = For;
                    result.Content = tb;
                }
            } else {
                // Reached when DataContext or For is null.
                Style defaultTextBoxStyle = (Style)control.FindResource("formTextBox");
                var tb = new TextBox() { Style = defaultTextBoxStyle };
                tb.Text = For;
                result.Content = tb;
            }
            // The Enter handler is attached to whatever element was produced, including the
            // fallback TextBox. An empty wrapper gets no handler.
            if (result.Content as UIElement != null) {
                (result.Content as UIElement).KeyDown += editorInput_KeyDown;
            }
            // The wrapper is not a tab stop, so Tab moves straight into the inner editor.
            result.IsTabStop = false;
            return result;
        }

        /// <summary>
        /// Enter moves focus to the next element, like Tab. The exception is a TextBox that accepts
        /// returns, which covers multiline TextBox and WatermarkTextBox editors, where Enter must
        /// insert a line break.
        /// </summary>
        private void editorInput_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                if (sender != null) {
                    if (!(sender is TextBox && (sender as TextBox).AcceptsReturn)) {
                        (sender as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                }
            }
        }

        /// <summary>
        /// Returns a boxed zero-initialized value for value types (0, false, DateTime.MinValue) and
        /// null for reference types. The header items use it as the key for non-nullable
        /// properties.
        /// </summary>
        public static object GetDefault(Type type) {
            if (type.IsValueType) {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        /// <summary>
        /// Returns null when DataContext or For is null, or when anything throws. Otherwise it
        /// returns a one-way binding in the current culture, with alignment Left by default, Right
        /// for Decimal and Double, and Center for enums. Unlike the editor, it reads no Template
        /// attribute and does not inspect runtime values of object properties.
        /// </summary>
        public static Tuple<BindingBase, DynamicDisplayAlignment> GenerateDisplayBinding(object DataContext, string For) {
            if (DataContext != null && For != null) {
                try {
                    DynamicDisplayAlignment alignment = DynamicDisplayAlignment.Left;
                    PropertyInfo[] pathes = PropertyHelper.GetPropertyPath(DataContext, For);
                    var uiHintAttrs = pathes.Last().GetCustomAttributes(typeof(UIHintAttribute), true).OfType<UIHintAttribute>();
                    var metadataAttrs = pathes.Last().DeclaringType.GetCustomAttributes(typeof(MetadataTypeAttribute), true).OfType<MetadataTypeAttribute>();
                    var dataTypeAttrs = pathes.Last().GetCustomAttributes(typeof(DataTypeAttribute), true).OfType<DataTypeAttribute>().ToList();
                    if (metadataAttrs.Any()) {
                        MetadataTypeAttribute metadataAttr = metadataAttrs.First();
                        PropertyInfo prop = metadataAttr.MetadataClassType.GetProperty(pathes.Last().Name);
                        if (prop != null) {
                            dataTypeAttrs = prop.GetCustomAttributes(typeof(DataTypeAttribute), true).OfType<DataTypeAttribute>().ToList();
                        }
                    }
                    Type propType = pathes.Last().PropertyType;
                    if (propType.IsGenericType && propType.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                        propType = propType.GetGenericArguments()[0];
                    }
                    Binding binding = new Binding(For);
                    // The type branches form an else-if chain, so a Selection property gets only
                    // the converter, which receives the UIHint attribute as its parameter, and no
                    // type format.
                    if (uiHintAttrs.Any(x => x.UIHint == "Selection")) {
                        var uiHintAttr = uiHintAttrs.Last();
                        binding.Converter = new GrasslandDataConverter();
                        binding.ConverterParameter = uiHintAttr;
                    } else if (propType == typeof(DateTime)) {
                        // The default is the short date "d". A DateTime hint gives the full date
                        // with short time "f", DataType.Time gives "t", and DataType.DateTime
                        // gives "g", checked in that order.
                        binding.StringFormat = "d";
                        if (uiHintAttrs.Any(x => x.UIHint == "DateTime")) {
                            binding.StringFormat = "f";
                        } else if (dataTypeAttrs.Any(x => x.DataType == DataType.Time)) {
                            binding.StringFormat = "t";
                        } else if (dataTypeAttrs.Any(x => x.DataType == DataType.DateTime)) {
                            binding.StringFormat = "g";
                        } else if (uiHintAttrs.Any(x => x.UIHint == "DateTime" && x.ControlParameters.ContainsKey("StringFormat"))) {
                            binding.StringFormat = uiHintAttrs.First(x => x.UIHint == "DateTime" && x.ControlParameters.ContainsKey("StringFormat")).ControlParameters["StringFormat"].ToString();
                        }
                    } else if (propType == typeof(Decimal)) {
                        // F2 always shows two decimals with no group separators. With Currency and
                        // "$" as the culture symbol, 1234.5 is shown as "$1234.50".
                        alignment = DynamicDisplayAlignment.Right;
                        binding.StringFormat = "F2";
                        if (uiHintAttrs.Any(x => x.UIHint == "Currency")) {
                            var currencySymbol = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
                            binding.StringFormat = currencySymbol + "{0:F2}";
                        }
                    } else if (propType == typeof(Double)) {
                        alignment = DynamicDisplayAlignment.Right;
                        binding.StringFormat = "F2";
                    } else if (propType == typeof(int)) {
                        // The binding is rebuilt to show the related entity's identifier instead
                        // of the number. For "Order.CustomerId" with an identifier property Name,
                        // the path becomes "Order.Customer.Name". A DisplayLinkAttribute instead
                        // appends its LinkDisplayBinding to "Order". With neither, the path stays
                        // at the parent, which is an empty path for a one-segment For.
                        if (pathes.Last().Name.EndsWith("Id")) {
                            String entityName = pathes.Last().Name.Substring(0, pathes.Last().Name.Count() - 2);
                            // Like the editor, nested paths search the sibling on the parent
                            // segment's type.
                            var type = DataContext.GetType();
                            if (pathes.Count() > 1) {
                                type = pathes[pathes.Count() - 2].PropertyType;
                            }
                            if (type.GetProperties().Select(x => x.Name).Contains(entityName)) {
                                PropertyInfo entityProp = type.GetProperties().First(x => x.Name == entityName);
                                List<string> bindingNames = pathes.Select(x => x.Name).ToList();
                                bindingNames.Remove(bindingNames.Last());
                                if (pathes.Last().GetAttribute<DisplayLinkAttribute>() != null) {
                                    bindingNames.Add(pathes.Last().GetAttribute<DisplayLinkAttribute>().LinkDisplayBinding);
                                } else {
                                    var pKeyName = ItemIdentifierHelper.GetIdentitierFromType(entityProp.PropertyType);
                                    if (pKeyName != null) {
                                        bindingNames.Add(entityProp.Name);
                                        bindingNames.Add(pKeyName.Name);
                                    }
                                }
                                // Replacing the binding here loses nothing, because culture and
                                // mode are set below on whichever binding is returned.
                                binding = new Binding(String.Join(".", bindingNames));
                            }
                        }
                    } else if (propType.IsEnum) {
                        // Enums are shown through DisplayNameConverter and centred.
                        alignment = DynamicDisplayAlignment.Center;
                        binding.Converter = new DisplayNameConverter();
                    }
                    binding.ConverterCulture = System.Globalization.CultureInfo.CurrentCulture;
                    binding.Mode = BindingMode.OneWay;
                    return new Tuple<BindingBase, DynamicDisplayAlignment>(binding, alignment);
                } catch {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Either fills the supplied textBox and returns null, or returns a separate element (a
        /// template control or a hyperlink TextBlock) and leaves textBox unbound. A non-empty Text
        /// is shown as is, with no binding and no copy handler.
        /// </summary>
        public object generateDisplayContent(object DataContext, string For, string Text, Control control, TextBox textBox, ImageAwesome image) {

            if (!String.IsNullOrEmpty(Text)) {
                textBox.Text = Text;
                return null;
            }

            // The copy handler reads textBox.Text when clicked, so it copies the current bound
            // value. Each call that gets this far adds another handler to the image.
            image.MouseLeftButtonUp += (object sender, MouseButtonEventArgs e) => {
                if (textBox != null && !String.IsNullOrEmpty(textBox.Text)) {
                    Clipboard.SetText(textBox.Text);
                }
            };

            if (DataContext != null && !String.IsNullOrEmpty(For))
            {
                try {
                    var pathes = PropertyHelper.GetPropertyPath(DataContext, For);
                    var uiHintAttrs = pathes.Last().GetCustomAttributes(typeof(UIHintAttribute), true).OfType<UIHintAttribute>();
                    var metadataAttrs = pathes.Last().DeclaringType.GetCustomAttributes(typeof(MetadataTypeAttribute), true).OfType<MetadataTypeAttribute>();
                    var dataTypeAttrs = pathes.Last().GetCustomAttributes(typeof(DataTypeAttribute), true).OfType<DataTypeAttribute>().ToList();
                    // A Template attribute returns the Display-mode control at once. textBox is
                    // left untouched and its template is not applied.
                    var templateAttrs = pathes.Last().GetCustomAttributes(typeof(TemplateAttribute), true).OfType<TemplateAttribute>().ToList();
                    if (templateAttrs.Any()) {
                        return DynamicControlTemplateStore.Instance.RetrieveControl(templateAttrs.Last().EditorKey, GenerationType.Display);
                    }
                    if (metadataAttrs.Any()) {
                        MetadataTypeAttribute metadataAttr = metadataAttrs.First();
                        PropertyInfo prop = metadataAttr.MetadataClassType.GetProperty(pathes.Last().Name);
                        if (prop != null) {
                            dataTypeAttrs = prop.GetCustomAttributes(typeof(DataTypeAttribute), true).OfType<DataTypeAttribute>().ToList();
                        }
                    }
                    Type propType = pathes.Last().PropertyType;
                    if (propType.IsGenericType && propType.GetGenericTypeDefinition() == typeof(Nullable<>)) {
                        propType = propType.GetGenericArguments()[0];
                    }
                    Binding binding = new Binding(For);
                    // Unlike GenerateDisplayBinding, this is a separate if, so a Selection
                    // property keeps its converter and still gets the DateTime, Decimal or Double
                    // format below.
                    if (uiHintAttrs.Any(x => x.UIHint == "Selection")) {
                        var uiHintAttr = uiHintAttrs.Last();
                        binding.Converter = new GrasslandDataConverter();
                        binding.ConverterParameter = uiHintAttr;
                    }
                    if (propType == typeof(DateTime)) {
                        binding.StringFormat = "d";
                        if (uiHintAttrs.Any(x => x.UIHint == "DateTime")) {
                            binding.StringFormat = "f";
                        } else if (dataTypeAttrs.Any(x => x.DataType == DataType.Time)) {
                            binding.StringFormat = "t";
                        } else if (dataTypeAttrs.Any(x => x.DataType == DataType.DateTime)) {
                            binding.StringFormat = "g";
                        } else if (uiHintAttrs.Any(x => x.UIHint == "DateTime" && x.ControlParameters.ContainsKey("StringFormat"))) {
                            binding.StringFormat = uiHintAttrs.First(x => x.UIHint == "DateTime" && x.ControlParameters.ContainsKey("StringFormat")).ControlParameters["StringFormat"].ToString();
                        }
                    } else if (propType == typeof(Decimal)) {
                        binding.StringFormat = "F2";
                        if (uiHintAttrs.Any(x => x.UIHint == "Currency")) {
                            var currencySymbol = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
                            binding.StringFormat = currencySymbol + "{0:F2}";
                        }
                    } else if (propType == typeof(Double)) {
                        binding.StringFormat = "F2";
                    } else if (dataTypeAttrs.Any(x => x.DataType == DataType.MultilineText)) {
                        textBox.TextWrapping = TextWrapping.Wrap;
                        textBox.VerticalAlignment = VerticalAlignment.Stretch;
                        textBox.Height = Double.NaN;
                        textBox.Margin = new Thickness(3d);
                    } else if (propType.IsEnum) {
                        binding.Converter = new DisplayNameConverter();
                    } else if (propType == typeof(int) && DataContext != null && pathes.Any() && pathes.Last().Name.EndsWith("Id")) {
                        var type = DataContext.GetType();
                        if (pathes.Count() > 1) {
                            type = pathes[pathes.Count() - 2].PropertyType;
                        }
                        String entityName = pathes.Last().Name.Substring(0, pathes.Last().Name.Count() - 2);
                        if (type.GetProperties().Select(x => x.Name).Contains(entityName)) {
                            PropertyInfo entityProp = type.GetProperties().First(x => x.Name == entityName);
                            var service = ServiceLocator.Current.GetInstance<IEntityNavigationService>();
                            if (service.CanNavigateTo(entityProp.PropertyType)) {
                                // The display path comes from splitting For rather than from the
                                // resolved properties. For "CustomerId" with identifier Name, the
                                // link text binds "Customer.Name" and the link target binds
                                // "CustomerId".
                                List<string> bindingNames = For.Split('.').ToList();
                                bindingNames.Remove(bindingNames.Last());
                                if (pathes.Last().GetAttribute<DisplayLinkAttribute>() != null) {
                                    bindingNames.Add(pathes.Last().GetAttribute<DisplayLinkAttribute>().LinkDisplayBinding);
                                } else {
                                    var pKeyName = ItemIdentifierHelper.GetIdentitierFromType(entityProp.PropertyType);
                                    if (pKeyName != null) {
                                        bindingNames.Add(entityProp.Name);
                                        bindingNames.Add(pKeyName.Name);
                                    }
                                }
                                return generateHyperlink(new TextBlock(), entityProp.PropertyType, For, String.Join(".", bindingNames));
                            }
                        }
                    }
                    // Applied after the type formats, so a StringFormat hint overrides them, for
                    // example replacing F2, on any type.
                    if (uiHintAttrs.Any(x => x.UIHint == "StringFormat")) {
                        binding.StringFormat = uiHintAttrs.Last(x => x.UIHint == "StringFormat").ControlParameters["Format"].ToString();
                    }
                    binding.ConverterCulture = System.Globalization.CultureInfo.CurrentCulture;
                    binding.Mode = BindingMode.OneWay;
                    textBox.SetBinding(TextBox.TextProperty, binding);
                } catch (Exception exc) {
                    textBox.Text = "(Display) " + For;
                }
            }else {
                textBox.Text = "(Display) " + For;
            }
            // Forces the TextBox template to be built now. Null is returned on every path that
            // uses textBox as the display.
            textBox.ApplyTemplate();
            return null;
        }

        /// <summary>
        /// The link text is bound to displayBinding and the Tag to the Id path. IsEnabled is bound
        /// to the Id through InvertedNullBooleanConverter. These bindings have no source, so they
        /// resolve against the DataContext the TextBlock inherits once it is placed. Any existing
        /// inlines are replaced by the single link.
        /// </summary>
        private TextBlock generateHyperlink(TextBlock textBlock, Type navigateType, String binding, String displayBinding) {
            Run run = new Run();
            run.SetBinding(Run.TextProperty, new Binding(displayBinding));
            Hyperlink hyperlink = new Hyperlink(run);
            hyperlink.SetBinding(Hyperlink.TagProperty, new Binding(binding));
            Binding isEnabledBinding = new Binding(binding);
            isEnabledBinding.Converter = new InvertedNullBooleanConverter();
            hyperlink.SetBinding(Hyperlink.IsEnabledProperty, isEnabledBinding);
            hyperlink.Click += (object sender, RoutedEventArgs e) => {
                var tag = (sender as Hyperlink).Tag;
                // Navigation happens only when the Tag currently holds an Int32, so a null Id does
                // nothing when clicked.
                if (tag != null && tag is Int32) {
                    ServiceLocator.Current.GetInstance<IEntityNavigationService>().Navigate(navigateType, (int)(sender as Hyperlink).Tag);
                }
            };
            textBlock.Margin = new Thickness(3d);
            textBlock.Inlines.Clear();
            textBlock.Inlines.Add(hyperlink);
            return textBlock;
        }

    }
}
