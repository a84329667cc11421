/*
 * Supplies a fixed list of seven MenuSection elements as sample data for a vertical menu bar.
 * Every section has the header text "Testing". The first section holds a child list of three
 * MenuItems and a right-aligned notification TextBlock. The other six each hold a single TextBlock
 * as child content, and the last two have no icon.
 */
namespace Grassland.Infrastructure
{
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows;
    using FontAwesome.WPF;
    using System.Windows.Media;

    public class MenuBarVSample
    {
        /// <summary>
        /// Typed as List&lt;object&gt; so the list can be used as an items source without a cast,
        /// though every element here is a MenuSection.
        /// </summary>
        public List<object> Menus
        {
            get
            {
                // The getter builds a new list, with new MenuSection, MenuItem and TextBlock
                // instances, on each read, so no two reads share elements. This lets each result
                // be placed in its own visual tree without the error WPF raises for an element
                // that already has a logical parent. Because ChildMenu is typed object, it accepts
                // both a List<MenuItem> and a TextBlock.
                return new List<object>
                {
                    new MenuSection()
                    {
                        // Renders the Flag glyph to an ImageSource with a black brush. Sections
                        // six and seven set Icon to null, which is the same as the property's
                        // default value.
                        Icon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Flag, Brushes.Black),
                        HeaderText = "Testing",
                        ChildMenu = new List<MenuItem>
                                    {
                                        new MenuItem { Header = "Test1" },
                                        new MenuItem { Header = "Test2" },
                                        new MenuItem { Header = "Test3" }
                                    },
                        Notification = new TextBlock()
                                     {
                                         Width = 180,
                                         Text = "12",
                                         TextAlignment = TextAlignment.Right,
                                         HorizontalAlignment = HorizontalAlignment.Right
                                     }
                    },
                    new MenuSection()
                    {
                        Icon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Flag, Brushes.Black),
                        HeaderText = "Testing",
                        ChildMenu = new TextBlock()
                                    {
                                        Text = "Testing"
                                    }
                    },
                    new MenuSection()
                    {
                        Icon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Flag, Brushes.Black),
                        HeaderText = "Testing",
                        ChildMenu = new TextBlock()
                                    {
                                        Text = "Testing"
                                    }
                    },
                    new MenuSection()
                    {
                        Icon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Flag, Brushes.Black),
                        HeaderText = "Testing",
                        ChildMenu = new TextBlock()
                                    {
                                        Text = "Testing"
                                    }
                    },
                    new MenuSection()
                    {
                        Icon = ImageAwesome.CreateImageSource(FontAwesomeIcon.Flag, Brushes.Black),
                        HeaderText = "Testing",
                        ChildMenu = new TextBlock()
                                    {
                                        Text = "Testing"
                                    }
                    },
                    new MenuSection()
                    {
                        Icon = null,
                        HeaderText = "Testing",
                        ChildMenu = new TextBlock()
                                    {
                                        Text = "Testing"
                                    }
                    },
                    new MenuSection()
                    {
                        Icon = null,
                        HeaderText = "Testing",
                        ChildMenu = new TextBlock()
                                    {
                                        Text = "Testing"
                                    }
                    },
                };
            }
        }
    }
}
