/*
 * Configures an AutoComplete for a property path whose last member is an int or nullable int named
 * with an Id suffix and paired with a sibling entity property, and returns null for anything else.
 * It resolves the property chain from For, derives the entity property name, obtains a typed
 * AutoCompleteEngine from the service locator, then binds the control's selected item, display
 * text and key. An AutoCompleteAttribute on the key property can override the display path, add a
 * text binding and supply the views. When no item template is set, a plain TextBlock template is
 * created.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Grassland.Declarative;

namespace Grassland.Dynamics.Controls
{
    public class AutoCompleteGenerator
    {
        internal object generateContent(object DataContext,string For,AutoComplete autoComplete)
        {
            if (DataContext != null && For!=null)
            {
                try
                {
                    var paths = Grassland.Declarative.PropertyHelper.GetPropertyPath(DataContext, For);
                    // Inherited attributes are included and the last match wins; when none is
                    // found the defaults below apply.
                    var autoComplete_declarative = paths.Last().GetCustomAttributes(typeof(AutoCompleteAttribute), true).OfType<AutoCompleteAttribute>().LastOrDefault();
               
                    var propertyType = paths.Last().PropertyType;
                    // Nullable keys are unwrapped so that both int and int? qualify.
                    if (propertyType.IsGenericType&&propertyType.GetGenericTypeDefinition()==typeof(Nullable<>))
                    {
                        propertyType = propertyType.GetGenericArguments()[0];
                    }

                    if ((propertyType==typeof(int)&&DataContext !=null&&paths.Any())&&paths.Last().Name.EndsWith("Id"))
                    {
                        Type parentType = DataContext.GetType();
                        // The key's owner is the DataContext type for a single-segment path,
                        // otherwise the type of the previous segment; e.g. For "Order.CustomerId"
                        // makes the Order property's type the parent.
                        if (paths.Count()>1)
                        {
                            parentType = paths[paths.Count() - 2].PropertyType;
                        }
                        // Strips the two-character Id suffix, so CustomerId becomes Customer,
                        // which must exist as a property on the parent type.
                        var entityName = paths.Last().Name.Substring(0, paths.Last().Name.Count() - 2);
                        if (parentType.GetProperties().Select(x=>x.Name).Contains(entityName))
                        {
                            var entityProperty = parentType.GetProperties().First(x => x.Name == entityName);
                            var engineType = typeof(AutoCompleteEngine<>).MakeGenericType(entityProperty.PropertyType);
                            // The default display path joins the member names from the entity
                            // type's identifier path with dots.
                            var displayBinding = string.Join(".",ItemIdentifierHelper.GetIdentifierPath(entityProperty.PropertyType).Select(x=>x.Name));
                            if (autoComplete_declarative!=null&&!string.IsNullOrEmpty(autoComplete_declarative.DisplayBinding))
                            {
                                displayBinding = autoComplete_declarative.DisplayBinding;
                            }
                            // The engine type is closed over the entity property's type, so a
                            // Customer property yields AutoCompleteEngine<Customer>; DisplayPath
                            // is set before the engine is handed to the control.
                            var engine = ServiceLocator.Current.GetInstance(engineType) as AutoCompleteEngine;
                            engine.DisplayPath = displayBinding;
                            autoComplete.SetEngine(engine);
                            // The selected item binds to the path with its key segment replaced by
                            // the entity name, e.g. Order.CustomerId becomes Order.Customer, while
                            // KeyBinding binds to the control's own For and the key path is fixed
                            // to Id.
                            var valueBinding = paths.Select(x=>x.Name).ToList();
                            valueBinding.Remove(valueBinding.Last());
                            valueBinding.Add(entityName);
                            autoComplete.SetBinding(AutoComplete.SelectedItemProperty, string.Join(".", valueBinding));
                            autoComplete.SetBinding(AutoComplete.BindingProperty, displayBinding);
                            autoComplete.SetBinding(AutoComplete.KeyBindingProperty, autoComplete.For);
                            autoComplete.KeyPath ="Id";

                            if (autoComplete_declarative!=null)
                            {
                                if (!string.IsNullOrEmpty(autoComplete_declarative.TextBinding))
                                {
                                    var textBinding = new Binding(autoComplete_declarative.TextBinding) { UpdateSourceTrigger= UpdateSourceTrigger.PropertyChanged};
                                    autoComplete.SetBinding(TextBox.TextProperty, textBinding);
                                }
                                autoComplete.Views = new AutoCompleteViews
                                {
                                    CreateView = autoComplete_declarative.CreateView,
                                    DetailView = autoComplete_declarative.DetailView,
                                    EditView = autoComplete_declarative.EditView,
                                    ListView = autoComplete_declarative.ListView
                                };
                            }
                            // A template already set on the control is kept; otherwise each item
                            // renders as a text block bound to the display path.
                            if (autoComplete.ItemTemplate ==null)
                            {
                                FrameworkElementFactory button = new FrameworkElementFactory(typeof(TextBlock));
                                button.SetValue(TextBlock.TextProperty, new Binding(displayBinding) );
                                DataTemplate template = new DataTemplate();
                                template.VisualTree = button;
                                autoComplete.ItemTemplate = template;
                            }

                            return autoComplete;
                        }
                        
                    }
                
                   
                }
                catch
                {

                    // Any exception during path resolution or setup returns null instead of a
                    // partly configured control.
                    return null;
                }
            }
            return null;
        }
    }
}
