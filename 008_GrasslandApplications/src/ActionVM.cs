/*
 * Turns members marked with GrasslandActionTabAttribute into tab actions for a view model. The
 * constructor gathers these members from this object's runtime type and from the extensions the
 * registry returns for it. It sorts and groups them, resolves the command, visibility and split
 * properties each one names, and builds ActionGroups from them. Each of the three stages logs and
 * swallows its own exceptions, so later stages work on whatever the earlier ones produced.
 * generateIcon supplies an image when an attribute names no LargeImage.
 */
using FontAwesome.WPF;
using Grassland.Declarative;
using Grassland.Foundation;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;

namespace Grassland.Applications
{
    public class ActionVM : NotificationObject
    {
        /// <summary>
        /// Unity fills these injected properties after the constructor returns, so the
        /// constructor's reflection work cannot use them.
        /// </summary>
        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard { get; set; }

        [Dependency]
        public GrasslandInteractionService InteractionService { get; set; }

        [Dependency]
        public GrasslandNavigationService NavigationService { get; set; }

        [Dependency]
        public IEventAggregator EventService { get; set; }

        [Dependency]
        public ExceptionManager ExceptionManager { get; set; }

        public List<IActionExtension> ActionExtensions { get; set; }
        public List<TabActionGroup> ActionGroups { get; set; }

        public ActionVM()
        {
            ActionExtensions = new List<IActionExtension>();

            // Starts empty so that if the first stage throws, the later stages see no groups and
            // ActionGroups stays empty.
            var modelGroup = new List<IGrouping<string, ActionTabModel>>();
            try
            {
                var commands = this.GetType().GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                     .Where(x => x.GetCustomAttribute<GrasslandActionTabAttribute>() != null);

                var commandCollections = commands.Select(x => new ActionTabModel { Command = x, Attribute = x.GetCustomAttribute<GrasslandActionTabAttribute>(), DataContext = this }).ToList();

                // The registry's result replaces the list, and the lookup uses the runtime type
                // rather than ActionVM.
                ActionExtensions = ServiceLocator.Current.GetInstance<ExtensionRegistry>().RetrieveActionExtensions(this.GetType(), ActionExtensions);

                // Extension members get the extension as DataContext, so their command, Show and
                // split properties are later read from the extension, not from this view model.
                commandCollections.AddRange(ActionExtensions.SelectMany(ext => ext.GetType().GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                     .Where(x => x.GetCustomAttribute<GrasslandActionTabAttribute>() != null)
                     .Select(x => new ActionTabModel { Command = x, Attribute = x.GetCustomAttribute<GrasslandActionTabAttribute>(), DataContext = ext }).ToList()
                     ));

                // Entries with a GroupOrder come first in ascending order, then those without one.
                // Within that, entries with an ActionOrder come first in ascending order. GroupBy
                // keeps first-appearance order, so a group sits where its earliest member falls.
                // Example: groups A (GroupOrder 2), B (none) and C (1) come out as C, A, B.
                modelGroup = commandCollections
                                .OrderBy(x => !x.Attribute.GroupOrder.HasValue)
                                .ThenBy(x => x.Attribute.GroupOrder)
                                .ThenBy(x => !x.Attribute.ActionOrder.HasValue)
                                .ThenBy(x => x.Attribute.ActionOrder)
                                 .GroupBy(x => x.Attribute.GroupName).ToList();
            }
            catch (Exception ex)
            {
                Logger.Write(ex.ToString(), "Error");
            }

            try
            {
                modelGroup
                                .SelectMany(x => x.ToList())
                                .Select(x => x)
                                .ToList()
                                .ForEach(action =>
                                {
                                    // Members that aren't properties, such as methods, are
                                    // resolved by name. The member name, passed through
                                    // FirstCharToUpper, gets a Show prefix for the visibility
                                    // property and a Command suffix for the ICommand property.
                                    // Attributed properties serve as the command directly and get
                                    // no Show lookup.
                                    if (!(action.Command is PropertyInfo))
                                    {
                                        action.Show = action.DataContext.GetType().GetProperty("Show" + GrasslandActionTabAttribute.FirstCharToUpper(action.Command.Name));
                                        var commandName = GrasslandActionTabAttribute.FirstCharToUpper(action.Command.Name) + "Command";
                                        action.Command = action.DataContext.GetType().GetProperty(commandName);
                                    }
                                    if (!string.IsNullOrEmpty(action.Attribute.SplitOptions))
                                    {
                                        // Command now names the resolved property, so for a method
                                        // the split property name carries the Command suffix as
                                        // well, while the SplitOptions name is used verbatim.
                                        var splitCommand = "Split" + GrasslandActionTabAttribute.FirstCharToUpper(action.Command.Name);
                                        action.SplitCommand = action.DataContext.GetType().GetProperty(splitCommand);
                                        action.SplitOptions = action.DataContext.GetType().GetProperty(action.Attribute.SplitOptions);
                                    }
                                });
            }
            catch (Exception ex)
            {
                Logger.Write(ex.ToString(), "Error");
            }

            try
            {
                // Created before the query so an exception while building leaves an empty list,
                // not null, because AddRange only receives a fully built list.
                ActionGroups = new List<TabActionGroup>();
                ActionGroups.AddRange(modelGroup
                                        .Select(x => new TabActionGroup
                                        {
                                            Header = x.Key,
                                            Actions = x.Select(y =>
                                                        {
                                                            // Command and SplitCommand are read once, here. Show
                                                            // and Options are Lazy, so those properties are
                                                            // first read when the UI asks and the result is then
                                                            // cached. A null Show counts as visible, and a null
                                                            // SplitOptions gives null Options.
                                                            var action = new TabAction
                                                            {
                                                                Name = y.Attribute.ActionName,
                                                                LargeImage = string.IsNullOrEmpty(y.Attribute.LargeImage) ? generateIcon(y.Attribute.Icon,y.Attribute.Color) : y.Attribute.LargeImage,
                                                                SmallImage = y.Attribute.SmallImage,
                                                                Command = y.Command == null ? null : (ICommand)(y.Command as PropertyInfo).GetValue(y.DataContext, null),
                                                              Show = new Lazy<Boolean>(()=>y.Show==null || (Boolean)(y.Show as PropertyInfo).GetValue(y.DataContext,null)),
                                                                Split = y.Attribute.Split,
                                                                SplitCommand = y.SplitCommand == null ? null : (ICommand)(y.SplitCommand as PropertyInfo).GetValue(y.DataContext, null),
                                                                Options = new Lazy<List<object>>(() =>y.SplitOptions==null?null: ((y.SplitOptions as PropertyInfo).GetValue(y.DataContext,null) as System.Collections.IEnumerable).OfType<Object>().ToList()),
                                                                DataContext=y.DataContext
                                                            };

                                                            return action;
                                                        }).ToList(),
                                        }).ToList());
            }
            catch (Exception ex) { Logger.Write(ex.ToString(), "3rd");
                // The exception is logged under both the 3rd and Error categories.
                Logger.Write(ex.ToString(), "Error");
            }


        }
        /// <summary>
        /// Parses icon as a FontAwesomeIcon name and falls back to CircleOutline. Uses color as a
        /// WPF color string, with CornFlowerBlue when it is empty. An unknown non-empty color makes
        /// ColorConverter throw, which the calling stage catches and logs.
        /// </summary>
        protected object generateIcon(string icon, string color)
        {
            var imgIcon = FontAwesomeIcon.CircleOutline;
            if (!Enum.TryParse(icon, out imgIcon))
            {
                imgIcon = FontAwesomeIcon.CircleOutline;
            }

            var iconColor = "CornFlowerBlue";
            if (!string.IsNullOrEmpty(color))
            {
                iconColor = color;
            }

            Brush source = new SolidColorBrush((Color)ColorConverter.ConvertFromString(iconColor));
            return ImageAwesome.CreateImageSource(imgIcon, source);
        }
    }
}
