/*
 * Declares the user contextual ribbon view with the label "User" and a colour value. UserDetailVM
 * requests this view.
 */
using Grassland.Applications;
using Grassland.Infrastructure;
using Grassland.Declarative;

namespace Grassland
{
    [RibbonContextual("User", "#FF114EAF")]
    public class UserActionV : ActionV
    {
        public UserActionV()
        {
        }
    }
}
