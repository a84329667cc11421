/*
 * Answers the runtime's requests for WPF assemblies it cannot find by building them in memory from
 * a type table, so that reflecting over an assembly that names them can succeed. Install hooks
 * resolve onto AssemblyResolve. Each request for a name in the table defines a dynamic assembly,
 * walks that name's entries in order, emits one empty type per entry and caches the result in
 * made. A base type that lives in another table assembly is found through parent, whose
 * Type.GetType call raises a nested resolve that builds that assembly first, under the same
 * reentrant lock. Types get no members except a private constructor for classes and the one method
 * IStyleConnector needs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace FileOrganizer.Tests
{
    /// <summary>
    /// Test harness only: Mono has no WPF, and EF lists every type of FileOrganizer.dll (its entities
    /// share the assembly with its views), which fails on the views' WPF types. Empty shadows of the WPF
    /// types the loaded assemblies name (kind:name>base; i interface, e enum, s struct, c class) let the
    /// listing succeed; no test creates or touches a view.
    /// </summary>
    static class WpfShadow
    {
        /// <summary>
        /// Keyed by simple assembly name; each value is a space-separated list of entries of the
        /// form kind:FullName, optionally followed by &gt;Assembly:BaseFullName. Order matters: a
        /// base from the same assembly must come before the types derived from it. Otherwise parent
        /// finds nothing and the derived type silently gets object as its base. Bases from
        /// mscorlib, System, System.Xaml or WindowsBase are looked up as real types. Bases from
        /// another key here cause that shadow assembly to be built on demand. Generic names carry
        /// their arity after a backtick, e.g. TextElementCollection`1.
        /// </summary>
        private static readonly Dictionary<string, string> assemblies = new Dictionary<string, string>
        {
            ["PresentationFramework"] =
                "c:Microsoft.Win32.CommonDialog " +
                "c:Microsoft.Win32.FileDialog>PresentationFramework:Microsoft.Win32.CommonDialog " +
                "c:Microsoft.Win32.OpenFileDialog>PresentationFramework:Microsoft.Win32.FileDialog " +
                "c:Microsoft.Win32.SaveFileDialog>PresentationFramework:Microsoft.Win32.FileDialog " +
                "c:System.ComponentModel.DesignerProperties " +
                "c:System.Windows.Application>WindowsBase:System.Windows.Threading.DispatcherObject " +
                "c:System.Windows.Controls.BooleanToVisibilityConverter " +
                "c:System.Windows.FrameworkElement>PresentationCore:System.Windows.UIElement " +
                "c:System.Windows.Controls.Decorator>PresentationFramework:System.Windows.FrameworkElement " +
                "c:System.Windows.Controls.Border>PresentationFramework:System.Windows.Controls.Decorator " +
                "c:System.Windows.Controls.Control>PresentationFramework:System.Windows.FrameworkElement " +
                "c:System.Windows.Controls.ContentControl>PresentationFramework:System.Windows.Controls.Control " +
                "c:System.Windows.Controls.Primitives.ButtonBase>PresentationFramework:System.Windows.Controls.ContentControl " +
                "c:System.Windows.Controls.Button>PresentationFramework:System.Windows.Controls.Primitives.ButtonBase " +
                "c:System.Windows.Controls.Panel>PresentationFramework:System.Windows.FrameworkElement " +
                "c:System.Windows.Controls.Canvas>PresentationFramework:System.Windows.Controls.Panel " +
                "c:System.Windows.Controls.Primitives.ToggleButton>PresentationFramework:System.Windows.Controls.Primitives.ButtonBase " +
                "c:System.Windows.Controls.CheckBox>PresentationFramework:System.Windows.Controls.Primitives.ToggleButton " +
                "c:System.Windows.Controls.ItemsControl>PresentationFramework:System.Windows.Controls.Control " +
                "c:System.Windows.Controls.Primitives.Selector>PresentationFramework:System.Windows.Controls.ItemsControl " +
                "c:System.Windows.Controls.ComboBox>PresentationFramework:System.Windows.Controls.Primitives.Selector " +
                "c:System.Windows.Controls.ContentPresenter>PresentationFramework:System.Windows.FrameworkElement " +
                "c:System.Windows.FrameworkTemplate>WindowsBase:System.Windows.Threading.DispatcherObject " +
                "c:System.Windows.Controls.ControlTemplate>PresentationFramework:System.Windows.FrameworkTemplate " +
                "c:System.Windows.Controls.Primitives.MultiSelector>PresentationFramework:System.Windows.Controls.Primitives.Selector " +
                "c:System.Windows.Controls.DataGrid>PresentationFramework:System.Windows.Controls.Primitives.MultiSelector " +
                "c:System.Windows.Controls.DataGridColumn>WindowsBase:System.Windows.DependencyObject " +
                "c:System.Windows.Controls.DataGridBoundColumn>PresentationFramework:System.Windows.Controls.DataGridColumn " +
                "c:System.Windows.Controls.DataGridCell>PresentationFramework:System.Windows.Controls.ContentControl " +
                "s:System.Windows.Controls.DataGridCellInfo s:System.Windows.Controls.DataGridClipboardCellContent " +
                "c:System.Windows.Controls.DataGridColumnEventArgs>mscorlib:System.EventArgs " +
                "s:System.Windows.Controls.DataGridLength e:System.Windows.Controls.DataGridLengthUnitType " +
                "c:System.Windows.Controls.DataGridRow>PresentationFramework:System.Windows.Controls.Control " +
                "c:System.Windows.Controls.DataGridRowClipboardEventArgs>mscorlib:System.EventArgs " +
                "c:System.Windows.Controls.DataGridSortingEventArgs>PresentationFramework:System.Windows.Controls.DataGridColumnEventArgs " +
                "c:System.Windows.Controls.DataGridTemplateColumn>PresentationFramework:System.Windows.Controls.DataGridColumn " +
                "c:System.Windows.Controls.DataGridTextColumn>PresentationFramework:System.Windows.Controls.DataGridBoundColumn " +
                "c:System.Windows.Controls.DataTemplateSelector " +
                "c:System.Windows.Controls.DatePicker>PresentationFramework:System.Windows.Controls.Control " +
                "e:System.Windows.Controls.Dock " +
                "c:System.Windows.Controls.DockPanel>PresentationFramework:System.Windows.Controls.Panel " +
                "c:System.Windows.Controls.HeaderedContentControl>PresentationFramework:System.Windows.Controls.ContentControl " +
                "c:System.Windows.Controls.Expander>PresentationFramework:System.Windows.Controls.HeaderedContentControl " +
                "c:System.Windows.Controls.Grid>PresentationFramework:System.Windows.Controls.Panel " +
                "c:System.Windows.Controls.Primitives.Thumb>PresentationFramework:System.Windows.Controls.Control " +
                "c:System.Windows.Controls.GridSplitter>PresentationFramework:System.Windows.Controls.Primitives.Thumb " +
                "c:System.Windows.Controls.GroupBox>PresentationFramework:System.Windows.Controls.HeaderedContentControl " +
                "c:System.Windows.Controls.HeaderedItemsControl>PresentationFramework:System.Windows.Controls.ItemsControl " +
                "c:System.Windows.Controls.Image>PresentationFramework:System.Windows.FrameworkElement " +
                "c:System.Windows.Controls.InkCanvas>PresentationFramework:System.Windows.FrameworkElement " +
                "e:System.Windows.Controls.InkCanvasEditingMode " +
                "c:System.Windows.Data.CollectionView>WindowsBase:System.Windows.Threading.DispatcherObject " +
                "c:System.Windows.Controls.ItemCollection>PresentationFramework:System.Windows.Data.CollectionView " +
                "c:System.Windows.Controls.ItemContainerGenerator " +
                "c:System.Windows.Controls.ListBox>PresentationFramework:System.Windows.Controls.Primitives.Selector " +
                "c:System.Windows.Controls.MenuItem>PresentationFramework:System.Windows.Controls.HeaderedItemsControl " +
                "c:System.Windows.Controls.PasswordBox>PresentationFramework:System.Windows.Controls.Control " +
                "c:System.Windows.Controls.Primitives.DragCompletedEventArgs>PresentationCore:System.Windows.RoutedEventArgs " +
                "c:System.Windows.Controls.Primitives.DragCompletedEventHandler>mscorlib:System.MulticastDelegate " +
                "c:System.Windows.Controls.Primitives.DragDeltaEventArgs>PresentationCore:System.Windows.RoutedEventArgs " +
                "c:System.Windows.Controls.Primitives.DragDeltaEventHandler>mscorlib:System.MulticastDelegate " +
                "e:System.Windows.Controls.Primitives.PlacementMode " +
                "c:System.Windows.Controls.Primitives.Popup>PresentationFramework:System.Windows.FrameworkElement " +
                "c:System.Windows.Controls.Primitives.TextBoxBase>PresentationFramework:System.Windows.Controls.Control " +
                "c:System.Windows.FrameworkContentElement>PresentationCore:System.Windows.ContentElement " +
                "c:System.Windows.Controls.DefinitionBase>PresentationFramework:System.Windows.FrameworkContentElement " +
                "c:System.Windows.Controls.RowDefinition>PresentationFramework:System.Windows.Controls.DefinitionBase " +
                "c:System.Windows.Controls.ScrollViewer>PresentationFramework:System.Windows.Controls.ContentControl " +
                "c:System.Windows.Controls.SelectionChangedEventArgs>PresentationCore:System.Windows.RoutedEventArgs " +
                "c:System.Windows.Controls.SelectionChangedEventHandler>mscorlib:System.MulticastDelegate " +
                "c:System.Windows.Controls.StackPanel>PresentationFramework:System.Windows.Controls.Panel " +
                "c:System.Windows.Controls.TabControl>PresentationFramework:System.Windows.Controls.Primitives.Selector " +
                "c:System.Windows.Controls.TextBlock>PresentationFramework:System.Windows.FrameworkElement " +
                "c:System.Windows.Controls.TextBox>PresentationFramework:System.Windows.Controls.Primitives.TextBoxBase " +
                "c:System.Windows.Controls.TextChangedEventArgs>PresentationCore:System.Windows.RoutedEventArgs " +
                "c:System.Windows.Controls.TextChangedEventHandler>mscorlib:System.MulticastDelegate " +
                "c:System.Windows.Controls.TreeView>PresentationFramework:System.Windows.Controls.ItemsControl " +
                "c:System.Windows.Controls.UIElementCollection " +
                "c:System.Windows.Controls.UserControl>PresentationFramework:System.Windows.Controls.ContentControl " +
                "c:System.Windows.Data.BindingBase>System.Xaml:System.Windows.Markup.MarkupExtension " +
                "c:System.Windows.Data.Binding>PresentationFramework:System.Windows.Data.BindingBase " +
                "c:System.Windows.Data.BindingExpressionBase>WindowsBase:System.Windows.Expression " +
                "c:System.Windows.Data.BindingExpression>PresentationFramework:System.Windows.Data.BindingExpressionBase " +
                "e:System.Windows.Data.BindingMode c:System.Windows.Data.BindingOperations " +
                "c:System.Windows.Data.CollectionViewSource>WindowsBase:System.Windows.DependencyObject " +
                "i:System.Windows.Data.IValueConverter i:System.Windows.Data.IMultiValueConverter " +
                "c:System.Windows.Data.ListCollectionView>PresentationFramework:System.Windows.Data.CollectionView " +
                "c:System.Windows.Data.RelativeSource>System.Xaml:System.Windows.Markup.MarkupExtension " +
                "e:System.Windows.Data.UpdateSourceTrigger " +
                "c:System.Windows.DataTemplate>PresentationFramework:System.Windows.FrameworkTemplate " +
                "c:System.Windows.Documents.TextElement>PresentationFramework:System.Windows.FrameworkContentElement " +
                "c:System.Windows.Documents.Inline>PresentationFramework:System.Windows.Documents.TextElement " +
                "c:System.Windows.Documents.Span>PresentationFramework:System.Windows.Documents.Inline " +
                "c:System.Windows.Documents.Hyperlink>PresentationFramework:System.Windows.Documents.Span c:class " +
                "c:System.Windows.Documents.InlineCollection>PresentationFramework:class " +
                "c:System.Windows.Documents.Run>PresentationFramework:System.Windows.Documents.Inline " +
                "c:System.Windows.Documents.TextElementCollection`1 c:System.Windows.FrameworkElementFactory " +
                "c:System.Windows.FrameworkPropertyMetadata>PresentationCore:System.Windows.UIPropertyMetadata " +
                "e:System.Windows.FrameworkPropertyMetadataOptions s:System.Windows.GridLength e:System.Windows.GridUnitType " +
                "e:System.Windows.HorizontalAlignment c:System.Windows.LogicalTreeHelper " +
                "i:System.Windows.Markup.IStyleConnector c:System.Windows.Markup.XamlReader c:System.Windows.MessageBox " +
                "e:System.Windows.MessageBoxButton e:System.Windows.MessageBoxResult " +
                "c:System.Windows.Navigation.RequestNavigateEventArgs>PresentationCore:System.Windows.RoutedEventArgs " +
                "c:System.Windows.Navigation.RequestNavigateEventHandler>mscorlib:System.MulticastDelegate " +
                "c:System.Windows.PropertyPath e:System.Windows.ResizeMode c:System.Windows.ResourceDictionary " +
                "e:System.Windows.ResourceDictionaryLocation " +
                "c:System.Windows.RoutedPropertyChangedEventArgs`1>PresentationCore:System.Windows.RoutedEventArgs " +
                "c:System.Windows.RoutedPropertyChangedEventHandler`1>mscorlib:System.MulticastDelegate " +
                "c:System.Windows.SetterBase c:System.Windows.Setter>PresentationFramework:System.Windows.SetterBase " +
                "c:System.Windows.SetterBaseCollection>mscorlib:System.Collections.ObjectModel.Collection`1 " +
                "c:System.Windows.SizeChangedEventArgs>PresentationCore:System.Windows.RoutedEventArgs " +
                "c:System.Windows.SizeChangedEventHandler>mscorlib:System.MulticastDelegate " +
                "c:System.Windows.StartupEventArgs>mscorlib:System.EventArgs " +
                "c:System.Windows.Style>WindowsBase:System.Windows.Threading.DispatcherObject " +
                "c:System.Windows.SystemParameters c:System.Windows.ThemeInfoAttribute>mscorlib:System.Attribute " +
                "s:System.Windows.Thickness e:System.Windows.VerticalAlignment " +
                "c:System.Windows.Window>PresentationFramework:System.Windows.Controls.ContentControl " +
                "e:System.Windows.WindowStartupLocation e:System.Windows.WindowState e:System.Windows.WindowStyle " +
                "c:System.Windows.Controls.Primitives.MenuBase>PresentationFramework:System.Windows.Controls.ItemsControl " +
                "c:System.Windows.Controls.Menu>PresentationFramework:System.Windows.Controls.Primitives.MenuBase " +
                "c:System.Windows.Interop.HwndHost>PresentationFramework:System.Windows.FrameworkElement ",
            ["PresentationCore"] =
                "c:System.Windows.Media.Visual>WindowsBase:System.Windows.DependencyObject " +
                "c:System.Windows.UIElement>PresentationCore:System.Windows.Media.Visual " +
                "c:System.Windows.RoutedEventArgs>mscorlib:System.EventArgs " +
                "c:System.Windows.ContentElement>WindowsBase:System.Windows.DependencyObject " +
                "c:System.Windows.UIPropertyMetadata>WindowsBase:System.Windows.PropertyMetadata c:System.Windows.Clipboard " +
                "c:System.Windows.DataFormats c:System.Windows.DataObject c:System.Windows.DragDrop " +
                "e:System.Windows.DragDropEffects " +
                "c:System.Windows.DragEventArgs>PresentationCore:System.Windows.RoutedEventArgs " +
                "c:System.Windows.DragEventHandler>mscorlib:System.MulticastDelegate s:System.Windows.Duration " +
                "c:System.Windows.EventManager e:System.Windows.FlowDirection s:System.Windows.FontStretch " +
                "c:System.Windows.FontStretches s:System.Windows.FontStyle c:System.Windows.FontStyles " +
                "s:System.Windows.FontWeight c:System.Windows.FontWeights i:System.Windows.IDataObject " +
                "i:System.Windows.IInputElement c:System.Windows.Ink.DrawingAttributes c:System.Windows.Ink.Stroke " +
                "c:System.Windows.Ink.StrokeCollection>mscorlib:System.Collections.ObjectModel.Collection`1 " +
                "c:System.Windows.Input.CanExecuteRoutedEventArgs>PresentationCore:System.Windows.RoutedEventArgs " +
                "c:System.Windows.Input.CanExecuteRoutedEventHandler>mscorlib:System.MulticastDelegate " +
                "c:System.Windows.Input.CommandBinding c:System.Windows.Input.CommandBindingCollection " +
                "c:System.Windows.Input.CommandManager c:System.Windows.Input.Cursor c:System.Windows.Input.Cursors " +
                "c:System.Windows.Input.ExecutedRoutedEventArgs>PresentationCore:System.Windows.RoutedEventArgs " +
                "c:System.Windows.Input.ExecutedRoutedEventHandler>mscorlib:System.MulticastDelegate " +
                "c:System.Windows.Input.FocusManager " +
                "c:System.Windows.Input.InputEventArgs>PresentationCore:System.Windows.RoutedEventArgs " +
                "c:System.Windows.Input.KeyboardEventArgs>PresentationCore:System.Windows.Input.InputEventArgs " +
                "c:System.Windows.Input.KeyEventArgs>PresentationCore:System.Windows.Input.KeyboardEventArgs " +
                "c:System.Windows.Input.KeyEventHandler>mscorlib:System.MulticastDelegate c:System.Windows.Input.InputGesture " +
                "c:System.Windows.Input.KeyGesture>PresentationCore:System.Windows.Input.InputGesture " +
                "c:System.Windows.Input.MouseEventArgs>PresentationCore:System.Windows.Input.InputEventArgs " +
                "c:System.Windows.Input.MouseButtonEventArgs>PresentationCore:System.Windows.Input.MouseEventArgs " +
                "c:System.Windows.Input.MouseButtonEventHandler>mscorlib:System.MulticastDelegate " +
                "c:System.Windows.Input.MouseEventHandler>mscorlib:System.MulticastDelegate " +
                "c:System.Windows.Input.MouseWheelEventArgs>PresentationCore:System.Windows.Input.MouseEventArgs " +
                "c:System.Windows.Input.MouseWheelEventHandler>mscorlib:System.MulticastDelegate " +
                "c:System.Windows.Input.NavigationCommands c:System.Windows.Input.RoutedCommand " +
                "c:System.Windows.Input.RoutedUICommand>PresentationCore:System.Windows.Input.RoutedCommand " +
                "s:System.Windows.Input.StylusPoint " +
                "c:System.Windows.Input.StylusPointCollection>mscorlib:System.Collections.ObjectModel.Collection`1 " +
                "c:System.Windows.Interop.Imaging " +
                "c:System.Windows.Media.Animation.Animatable>WindowsBase:System.Windows.Freezable " +
                "c:System.Windows.Media.Animation.Timeline>PresentationCore:System.Windows.Media.Animation.Animatable " +
                "c:System.Windows.Media.Animation.AnimationTimeline>PresentationCore:System.Windows.Media.Animation.Timeline " +
                "c:System.Windows.Media.Animation.DoubleAnimationBase>PresentationCore:System.Windows.Media.Animation.AnimationTimeline " +
                "c:System.Windows.Media.Animation.DoubleAnimation>PresentationCore:System.Windows.Media.Animation.DoubleAnimationBase " +
                "c:System.Windows.Media.Brush>PresentationCore:System.Windows.Media.Animation.Animatable " +
                "c:System.Windows.Media.BrushConverter>System:System.ComponentModel.TypeConverter " +
                "c:System.Windows.Media.Brushes s:System.Windows.Media.Color " +
                "c:System.Windows.Media.ColorConverter>System:System.ComponentModel.TypeConverter " +
                "c:System.Windows.Media.Colors " +
                "c:System.Windows.Media.Drawing>PresentationCore:System.Windows.Media.Animation.Animatable " +
                "c:System.Windows.Media.DrawingContext>WindowsBase:System.Windows.Threading.DispatcherObject " +
                "c:System.Windows.Media.DrawingGroup>PresentationCore:System.Windows.Media.Drawing " +
                "c:System.Windows.Media.ImageSource>PresentationCore:System.Windows.Media.Animation.Animatable " +
                "c:System.Windows.Media.DrawingImage>PresentationCore:System.Windows.Media.ImageSource " +
                "c:System.Windows.Media.ContainerVisual>PresentationCore:System.Windows.Media.Visual " +
                "c:System.Windows.Media.DrawingVisual>PresentationCore:System.Windows.Media.ContainerVisual " +
                "c:System.Windows.Media.FontFamily c:System.Windows.Media.FormattedText " +
                "c:System.Windows.Media.Geometry>PresentationCore:System.Windows.Media.Animation.Animatable " +
                "c:System.Windows.Media.GeometryDrawing>PresentationCore:System.Windows.Media.Drawing " +
                "c:System.Windows.Media.TileBrush>PresentationCore:System.Windows.Media.Brush " +
                "c:System.Windows.Media.ImageBrush>PresentationCore:System.Windows.Media.TileBrush " +
                "e:System.Windows.Media.Imaging.BitmapCacheOption " +
                "c:System.Windows.Media.Imaging.BitmapEncoder>WindowsBase:System.Windows.Threading.DispatcherObject " +
                "c:System.Windows.Media.Imaging.BitmapSource>PresentationCore:System.Windows.Media.ImageSource " +
                "c:System.Windows.Media.Imaging.BitmapFrame>PresentationCore:System.Windows.Media.Imaging.BitmapSource " +
                "c:System.Windows.Media.Imaging.BitmapImage>PresentationCore:System.Windows.Media.Imaging.BitmapSource " +
                "c:System.Windows.Media.Imaging.BitmapPalette>WindowsBase:System.Windows.Threading.DispatcherObject " +
                "c:System.Windows.Media.Imaging.BitmapSizeOptions " +
                "c:System.Windows.Media.Imaging.FormatConvertedBitmap>PresentationCore:System.Windows.Media.Imaging.BitmapSource " +
                "c:System.Windows.Media.Imaging.JpegBitmapEncoder>PresentationCore:System.Windows.Media.Imaging.BitmapEncoder " +
                "c:System.Windows.Media.Imaging.PngBitmapEncoder>PresentationCore:System.Windows.Media.Imaging.BitmapEncoder " +
                "c:System.Windows.Media.Imaging.RenderTargetBitmap>PresentationCore:System.Windows.Media.Imaging.BitmapSource " +
                "c:System.Windows.Media.Imaging.WriteableBitmap>PresentationCore:System.Windows.Media.Imaging.BitmapSource " +
                "c:System.Windows.Media.PathSegment>PresentationCore:System.Windows.Media.Animation.Animatable " +
                "c:System.Windows.Media.LineSegment>PresentationCore:System.Windows.Media.PathSegment " +
                "c:System.Windows.Media.Media3D.Visual3D>WindowsBase:System.Windows.DependencyObject " +
                "c:System.Windows.Media.PathFigure>PresentationCore:System.Windows.Media.Animation.Animatable " +
                "c:System.Windows.Media.PathGeometry>PresentationCore:System.Windows.Media.Geometry " +
                "c:System.Windows.Media.Pen>PresentationCore:System.Windows.Media.Animation.Animatable " +
                "s:System.Windows.Media.PixelFormat c:System.Windows.Media.PixelFormats " +
                "c:System.Windows.Media.GeneralTransform>PresentationCore:System.Windows.Media.Animation.Animatable " +
                "c:System.Windows.Media.Transform>PresentationCore:System.Windows.Media.GeneralTransform " +
                "c:System.Windows.Media.RotateTransform>PresentationCore:System.Windows.Media.Transform " +
                "c:System.Windows.Media.ScaleTransform>PresentationCore:System.Windows.Media.Transform " +
                "c:System.Windows.Media.SolidColorBrush>PresentationCore:System.Windows.Media.Brush " +
                "c:System.Windows.Media.TranslateTransform>PresentationCore:System.Windows.Media.Transform " +
                "c:System.Windows.Media.Typeface " +
                "c:System.Windows.Media.VisualBrush>PresentationCore:System.Windows.Media.TileBrush " +
                "c:System.Windows.Media.VisualTreeHelper c:System.Windows.RoutedEvent " +
                "c:System.Windows.RoutedEventHandler>mscorlib:System.MulticastDelegate e:System.Windows.RoutingStrategy " +
                "e:System.Windows.TextAlignment e:System.Windows.TextWrapping e:System.Windows.Visibility ",
            ["System.Windows.Controls.Ribbon"] =
                "c:System.Windows.Controls.Ribbon.Ribbon>PresentationFramework:System.Windows.Controls.Primitives.Selector " +
                "c:System.Windows.Controls.Ribbon.RibbonMenuButton>PresentationFramework:System.Windows.Controls.Menu " +
                "c:System.Windows.Controls.Ribbon.RibbonApplicationMenu>System.Windows.Controls.Ribbon:System.Windows.Controls.Ribbon.RibbonMenuButton " +
                "c:System.Windows.Controls.Ribbon.RibbonContextualTabGroup>PresentationFramework:System.Windows.Controls.Control " +
                "c:System.Windows.Controls.Ribbon.RibbonGroup>PresentationFramework:System.Windows.Controls.HeaderedItemsControl " +
                "c:System.Windows.Controls.Ribbon.RibbonTab>PresentationFramework:System.Windows.Controls.HeaderedItemsControl ",
            ["WindowsFormsIntegration"] =
                "c:System.Windows.Forms.Integration.WindowsFormsHost>PresentationFramework:System.Windows.Interop.HwndHost ",
        };

        /// <summary>
        /// Cache of the dynamic assemblies already built, by simple name. It is shared by all
        /// resolve calls and doubles as the lock object, so each name is built at most once per
        /// process.
        /// </summary>
        private static readonly Dictionary<string, Assembly> made = new Dictionary<string, Assembly>();

        /// <summary>
        /// Must run before anything lists the types of FileOrganizer.dll. AssemblyResolve fires
        /// only after normal loading fails, so where the real WPF assemblies exist they are used
        /// and the table is never read. Each call adds the handler once more; repeated handlers
        /// only hit the cache.
        /// </summary>
        public static void Install() => AppDomain.CurrentDomain.AssemblyResolve += resolve;

        /// <summary>
        /// Returns the built assembly for a table name, or null so the runtime goes on with its
        /// normal failure for any other name.
        /// </summary>
        private static Assembly resolve(object sender, ResolveEventArgs args)
        {
            // args.Name is a full display name with version, culture and key. Keeping only the
            // simple name, e.g. PresentationCore, lets any requested version map to the same table
            // entry.
            var name = new AssemblyName(args.Name).Name;
            // Monitor locks are reentrant. A nested resolve raised on this thread by parent's
            // Type.GetType re-enters here instead of deadlocking, while another thread waits until
            // the build finishes.
            lock (made)
            {
                // A second request, including a nested one for an assembly still being built, gets
                // the cached assembly instead of a fresh build.
                if (made.TryGetValue(name, out var done)) return done;
                // Names outside the table, such as real framework assemblies, are left to other
                // handlers and the default loader.
                if (!assemblies.TryGetValue(name, out var types)) return null;
                // Run access keeps the assembly in memory only; it is never saved. The name
                // carries no version or key.
                var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
                // Cached before any type is emitted. If building this assembly ever led back to a
                // resolve for the same name, that inner call would return this partly built
                // assembly at 251 rather than recurse without end.
                made[name] = assembly;
                // One module holds every type of the assembly; parent searches this same module
                // for same-assembly bases.
                var module = assembly.DefineDynamicModule(name);
                // Each table string ends with a space, so RemoveEmptyEntries drops the empty piece
                // that splitting would leave at the end.
                foreach (var entry in types.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Substring(2) drops the one-letter kind and its colon. For
                    // "c:System.Windows.Controls.Border>PresentationFramework:System.Windows.Controls.Decorator"
                    // this gives parts[0] = "System.Windows.Controls.Border" and parts[1] =
                    // "PresentationFramework:System.Windows.Controls.Decorator"; an entry with no
                    // '>' yields one part.
                    var parts = entry.Substring(2).Split('>');
                    var type = parts[0];
                    // Enums and structs are finished inside the switch. Any base written for them
                    // is ignored, and they skip the generic, IStyleConnector and constructor steps
                    // below.
                    switch (entry[0])
                    {
                        case 'e':
                            // An enum with int as its underlying type and no named values.
                            module.DefineEnum(type, TypeAttributes.Public, typeof(int)).CreateType();
                            // Continues the foreach, not the switch, moving on to the next entry.
                            continue;
                        case 's':
                            // A sealed, sequential-layout value type derived from ValueType with
                            // no fields.
                            module.DefineType(type, TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.SequentialLayout, typeof(ValueType)).CreateType();
                            continue;
                    }
                    // Only 'i' makes an interface, which is abstract and has no base. Every other
                    // kind becomes a public class whose base comes from parent, or is object when
                    // the entry names none, because DefineType treats a null parent as object.
                    var builder = entry[0] == 'i'
                        ? module.DefineType(type, TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract)
                        : module.DefineType(type, TypeAttributes.Public, parts.Length > 1 ? parent(module, parts[1]) : null);
                    // A backtick marks a generic name, and the digits after it give the number of
                    // type parameters to declare. tick > 0 excludes a name that starts with a
                    // backtick.
                    var tick = type.IndexOf('`');
                    if (tick > 0)
                        builder.DefineGenericParameters(Array.ConvertAll(new string[int.Parse(type.Substring(tick + 1))], _ => "T" + Guid.NewGuid().ToString("N")));
                    // The one shadow interface given a member. A class that maps one of its
                    // methods onto IStyleConnector.Connect(int, object) needs that slot to exist
                    // in the interface for the class to load. All other interface shadows stay
                    // empty.
                    if (type == "System.Windows.Markup.IStyleConnector")
                        builder.DefineMethod("Connect", MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                            typeof(void), new[] { typeof(int), typeof(object) });
                    // Classes get a private parameterless constructor whose body is only ret, so
                    // no outside code can create one. Defining it also stops CreateType from
                    // adding its own default constructor, which would call the base's
                    // parameterless constructor, and for a shadow base that constructor is
                    // private.
                    if (entry[0] == 'c')
                        builder.DefineConstructor(MethodAttributes.Private, CallingConventions.Standard, Type.EmptyTypes).GetILGenerator().Emit(OpCodes.Ret);
                    // Finishes the type before the next entry is defined, so a later entry that
                    // names it as a base finds a completed type in the module.
                    builder.CreateType();
                }
                // The assembly is already cached at 254; this returns the finished one, which the
                // runtime then loads the requested type from.
                return made[name] = assembly;
            }
        }

        /// <summary>A base class: a shadow made before it, or a real type (e.g. of WindowsBase), else object.</summary>
        private static Type parent(ModuleBuilder module, string qualified)
        {
            // Every base in the table is written as Assembly:FullName. Without a colon, IndexOf
            // gives -1 and the Substring below throws ArgumentOutOfRangeException.
            var colon = qualified.IndexOf(':');
            // E.g. "WindowsBase:System.Windows.DependencyObject" gives the assembly "WindowsBase".
            var assembly = qualified.Substring(0, colon);
            // The rest, here "System.Windows.DependencyObject", is the full type name, with any
            // backtick arity kept as in "System.Collections.ObjectModel.Collection`1".
            var type = qualified.Substring(colon + 1);
            // Same-assembly bases come from this module, among the types defined so far in the
            // current loop. If the base has not been defined yet, GetType returns null and the
            // derived type falls back to object.
            if (assembly == module.Assembly.GetName().Name) return module.GetType(type);
            // Type.GetType with an assembly-qualified name loads that assembly. For a name from
            // the table, such as PresentationCore while PresentationFramework is being built, this
            // raises AssemblyResolve, and resolve builds the other shadow assembly before
            // returning here.
            try
            {
                // This overload returns null when the type is not found, and the derived type then
                // gets object as its base.
                return Type.GetType(type + ", " + assembly) ?? typeof(object);
            }
            catch (Exception)
            {
                // Type.GetType can still throw when an assembly is found but cannot be loaded; the
                // type then gets object as its base instead of failing the whole build.
                return typeof(object);
            }
        }
    }
}
