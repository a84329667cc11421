/*
 * Collects the members of the runtime view model marked with GrasslandActionTabAttribute, and
 * turns them into grouped tab actions. It also records a list of ids received through navigation.
 * The constructor runs three stages in order. It sorts and groups the marked members, then
 * resolves each one to its command, visibility and split properties, then reads those properties
 * into TabActionGroup and TabAction objects. Each stage logs and swallows its own exception, so
 * later stages work on whatever the earlier ones left.
 */
using Grassland.Foundation;
using Grassland.Infrastructure.Navigation;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;

using FontAwesome.WPF;
using System.Reflection.Emit;
using Grassland.Declarative;

namespace Grassland.Applications
{
    public class ActionsVM<T> : NotificationObject, INavigationAware where T : GrasslandEntity, new()
    {
        #region ToolKit
        /// <summary>
        /// Unity fills these [Dependency] properties after the constructor returns, so they are
        /// still null while the constructor reads the command properties.
        /// </summary>
        [Dependency]
        public IGrasslandSecurityGuard SecurityGuard
        {
            get;
            set;
        }

        [Dependency]
        public GrasslandInteractionService InteractionService
        {
            get;
            set;
        }

        [Dependency]
        public GrasslandNavigationService NavigationService
        {
            get;
            set;
        }

        [Dependency]
        public IEventAggregator EventService
        {
            get;
            set;
        }

        [Dependency]
        public IServiceBase<T> Service
        {
            get;
            set;
        }

        [Dependency]
        public ExceptionManager ExceptionManager
        {
            get;
            set;
        }        
        #endregion

        public List<TabActionGroup> ActionGroups
        {
            get;
            set;
        }

        private string itemName;

        public ActionsVM()
        {
            // Starts empty so that if the query throws, the later stages still run and produce no
            // groups.
            var actionTabModelList = new List<IGrouping<string, ActionTabModel>>();
            try
            {
                // GetType() gives the subclass, so its public and non-public marked members are
                // found. Members with a GroupOrder sort before those without, then by that value,
                // then the same way by ActionOrder, then by GroupName. GroupBy keeps the order in
                // which each name first appears, so group orders 2, null, 1 give groups 1, 2, then
                // the unordered one.
                actionTabModelList = GetType().GetMembers(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)               
                .Where(x => x.GetCustomAttribute<GrasslandActionTabAttribute>() != null)
                .Select(x => new ActionTabModel {                    
                    Command = x,
                    Attribute = x.GetCustomAttribute<GrasslandActionTabAttribute>(),
                })
                .OrderBy(x => !x.Attribute.GroupOrder.HasValue)
                .ThenBy(x => x.Attribute.GroupOrder.GetValueOrDefault())
                .ThenBy(x => !x.Attribute.ActionOrder.HasValue)
                .ThenBy(x => x.Attribute.ActionOrder.GetValueOrDefault())
                .ThenBy(x => x.Attribute.GroupName)
                .GroupBy(x => x.Attribute.GroupName)
                .ToList();
            }
            catch (Exception e)
            {
                Logger.Write(e.ToString(), "1st");
                Logger.Write(e.ToString(), "Error");
            }
            try
            {               
                // These are the same ActionTabModel objects held in actionTabModelList, so the
                // changes made here are what stage three reads.
                var actionTabModelObjects = actionTabModelList.SelectMany(x => x.ToList()).Select(x => x).ToList();
                actionTabModelObjects.ForEach(action =>
                {
                    // A non-property member such as a method is replaced by the property named
                    // after it with a "Command" suffix, and a "Show"-prefixed property becomes its
                    // visibility flag. GetProperty yields null when no such property exists.
                    if (action.Command as PropertyInfo == null)
                    {
                        action.Show = GetType().GetProperty("Show" + GrasslandActionTabAttribute.FirstCharToUpper(action.Command.Name));
                        var commandName = GrasslandActionTabAttribute.FirstCharToUpper(action.Command.Name) + "Command";
                        action.Command = GetType().GetProperty(commandName);
                    }

                    if (!string.IsNullOrEmpty(action.Attribute.SplitOptions))
                    {
                        // Uses the name of the member now in Command, which for a non-property
                        // member is already the resolved command property.
                        var commandName = "Split" + GrasslandActionTabAttribute.FirstCharToUpper(action.Command.Name);
                        action.SplitCommand = GetType().GetProperty(commandName);
                        action.SplitOptions = GetType().GetProperty(action.Attribute.SplitOptions);
                    }
                });
            }
            catch (Exception e)
            {
                Logger.Write(e.ToString(), "2nd");
                Logger.Write(e.ToString(), "Error");
            }
            try
            {
                // Assigned before AddRange, so if building the groups throws, ActionGroups is an
                // empty list rather than null.
                ActionGroups = new List<TabActionGroup> { };
                // Command and SplitCommand getters are called during construction. Show and
                // Options are Lazy and are read on first use. A missing Show property means
                // visible, and an empty LargeImage falls back to generateIcon.
                ActionGroups.AddRange(actionTabModelList.Select(x => new TabActionGroup
                {
                    Header = x.Key,
                    Actions = x.Select(y =>
                    new TabAction
                    {
                        Name = y.Attribute.ActionName,
                        LargeImage = string.IsNullOrEmpty(y.Attribute.LargeImage) ? (object)generateIcon(y.Attribute.Icon, y.Attribute.Color) : y.Attribute.LargeImage,
                        SmallImage = y.Attribute.SmallImage,
                        Command = y.Command == null ? null : (ICommand)(y.Command as PropertyInfo).GetValue(this, null),
                        Show = new Lazy<bool>(() => y.Show == null || (bool)(y.Show as PropertyInfo).GetValue(this, null)),
                        Split = y.Attribute.Split,
                        SplitCommand = y.SplitCommand == null ? null : (ICommand)(y.SplitCommand as PropertyInfo).GetValue(this, null),
                        Options = new Lazy<List<object>>(() =>
                        {
                            // With no options property named, Options is null; otherwise the
                            // property's value is enumerated into a list.
                            if (y.SplitOptions != null)
                                return ((y.SplitOptions as PropertyInfo).GetValue(this, null) as IEnumerable).OfType<object>().ToList();
                            return null;
                        })
                    }).ToList()
                }).ToList());
            }
            catch (Exception e)
            {
                Logger.Write(e.ToString(), "3rd");
                Logger.Write(e.ToString(), "Error");
            }
        }

        /// <summary>
        /// An unknown or empty icon name gives CircleOutline, because TryParse leaves the enum
        /// default on failure. An empty color gives CornFlowerBlue. An invalid color string makes
        /// ConvertFromString throw, which the constructor's third stage catches.
        /// </summary>
        private ImageSource generateIcon(string icon, string color)
        {
            var ico = FontAwesomeIcon.CircleOutline;
            if (!Enum.TryParse(icon, out ico))
                ico = FontAwesomeIcon.CircleOutline;

            string c = "CornFlowerBlue";
            if (!string.IsNullOrEmpty(color))
                c = color;
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(c));
            return ImageAwesome.CreateImageSource(ico, brush);
        }
        #region INavigationAware
        public string Name
        {
            get
            {
                return itemName;
            }
            set
            {
                itemName = value;
                RaisePropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// Returning true lets Prism reuse this existing instance for navigation to its view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        public List<int> Ids
        {
            get;
            set;
        }
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Without an ids parameter, Ids and Name keep their earlier values.
            if (navigationContext != null && navigationContext.Parameters["ids"] != null)
            {
                var ids = navigationContext.Parameters["ids"].ToString().Split(',');
                // A value of "3,7,9" gives Ids [3, 7, 9] and Name "3 item(s)". Any non-integer
                // piece, including an empty one from a trailing comma, makes Convert.ToInt32
                // throw.
                Ids = ids.Select(x => Convert.ToInt32(x)).ToList();
                Name = Ids.Count + " item(s)";
            }
        }

        #endregion
    }
}
