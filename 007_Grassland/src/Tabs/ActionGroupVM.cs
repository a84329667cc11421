/*
 * Turns attributed members of the view model into ribbon actions by reflection. The constructor
 * gathers members carrying GrasslandActionTabAttribute, orders and groups them, resolves each one
 * to command, visibility and split properties by naming convention, then fills Actions with
 * TabAction items. Command values are read during construction, while visibility and split options
 * are read lazily on first use.
 */
using FontAwesome.WPF;
using Grassland.Applications;
using Grassland.Declarative;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;

namespace Grassland.Tabs
{
    /// <summary>
    /// 怕ViewModel的名字會和Model衝突，所以把View部分的命名以ActionGroup開頭
    /// </summary>
    public class ActionGroupVM
    {
        public string Name  {get;set;}
        public List<TabAction> Actions {get;set;}
        public ActionGroupVM()
        {
            // Members that have a GroupOrder sort before those without one (false sorts before
            // true), then by ascending value, and ActionOrder breaks ties the same way. GroupBy
            // keeps first-appearance order, so a group sits where its first sorted member does:
            // GroupOrder 1 lands before 3.
            var groups = this.GetType().GetMembers(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Where(x => x.GetCustomAttribute<GrasslandActionTabAttribute>() != null)
                .Select(x => new ActionTabModel { Command = x, Attribute = x.GetCustomAttribute<GrasslandActionTabAttribute>() })
                .OrderBy(x => !x.Attribute.GroupOrder.HasValue)
                .ThenBy(x => x.Attribute.GroupOrder.GetValueOrDefault())
                .ThenBy(x => !x.Attribute.ActionOrder.HasValue)
                .ThenBy(x => x.Attribute.ActionOrder.GetValueOrDefault())
                .GroupBy(x => x.Attribute.GroupName)
                .ToList();

            var actions = groups.SelectMany(x => x.ToList())
                .Select(x => x);

            actions.ToList().ForEach(action =>
            {

                // A non-property member stands for properties found by naming convention: Show
                // plus its name gives visibility, and its name plus Command gives the command.
                // GetProperty yields null where no such property exists.
                if (!(action.Command is PropertyInfo))
                {
                    action.Show = this.GetType().GetProperty("Show" + GrasslandActionTabAttribute.FirstCharToUpper(action.Command.Name));
                    var name = GrasslandActionTabAttribute.FirstCharToUpper(action.Command.Name) + "Command";
                    action.Command = this.GetType().GetProperty(name);
                }
                // Runs after that swap, so for a method the Split name is built from the
                // Command-suffixed property name. SplitOptions names the options property
                // directly.
                if (!String.IsNullOrEmpty(action.Attribute.SplitOptions))
                {
                    var name = "Split" + GrasslandActionTabAttribute.FirstCharToUpper(action.Command.Name);
                    action.SplitCommand = this.GetType().GetProperty(name);
                    action.SplitOptions = this.GetType().GetProperty(action.Attribute.SplitOptions);
                }
            }
            );

            var resolvedActions = groups.SelectMany(x => x.ToList());
            // LargeImage uses the attribute's string when one is set, otherwise an icon built from
            // Icon and Color.
            var tabActions = resolvedActions.Select(y =>
                {
                    return new TabAction
                    {
                        Name = y.Attribute.ActionName,
                        LargeImage = String.IsNullOrEmpty(y.Attribute.LargeImage) ? (object)generateIcon(y.Attribute.Icon,y.Attribute.Color)  : y.Attribute.LargeImage,
                        SmallImage = y.Attribute.SmallImage,
                        Command = y.Command == null ? null : (ICommand)(y.Command as PropertyInfo).GetValue(this),
                        Show = new Lazy<bool>(() =>
                        {
                            // With no visibility property the action is shown.
                            return y.Show == null || (bool)(y.Show as PropertyInfo).GetValue(this);
                        }),
                        Split = y.Attribute.Split,
                        SplitCommand = y.SplitCommand == null ? null : (ICommand)(y.SplitCommand as PropertyInfo).GetValue(this),
                        Options = new Lazy<List<object>>(() =>
                            {
                                // Without an options property Options is null; otherwise OfType
                                // copies the enumerable into a list and drops null elements.
                                if (y.SplitOptions != null)
                                {
                                    return ((y.SplitOptions as PropertyInfo).GetValue(this) as IEnumerable).OfType<object>().ToList();
                                }
                                return null;
                            })

                    };
                });
            this.Actions = tabActions.ToList();
        }

        private ImageSource generateIcon(string icon, string color)
        {
            FontAwesomeIcon iconValue = FontAwesomeIcon.CircleOutline;
            // An icon name that fails to parse, null included, falls back to CircleOutline, and a
            // null or empty color becomes blue.
            if (!Enum.TryParse(icon, out iconValue)) { iconValue = FontAwesomeIcon.CircleOutline; }

            string scolor = "blue";
            if (!String.IsNullOrEmpty(color)) { scolor = color; }
            // ColorConverter accepts named and hex colors and throws on a string it cannot parse.
            SolidColorBrush brush = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(scolor));
            return ImageAwesome.CreateImageSource(iconValue, brush);
        }
    }
}
