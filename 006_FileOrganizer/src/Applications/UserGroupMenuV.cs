/*
 * Declares the "User Groups" side-bar view with the "Users" icon; it adds nothing to MenuItemV.
 */
using Grassland.Applications;
using Grassland.Declarative;
using Grassland.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using System.Windows;
using System.Windows.Controls;

namespace FileOrganizer.Applications
{
    [SideBar(Header = "User Groups", Icon = "Users")]
    public class UserGroupMenuV
    : MenuItemV
    {
        public UserGroupMenuV()
        {

        }
    }
}
