using Grassland.Declarative;
using System.Reflection;

namespace Grassland.Applications
{
    /// <summary>
    /// One [GrasslandActionTab] member while the ribbon groups are built: the member (then its
    /// command property), its attribute, the object it is read from, and the properties found for
    /// its visibility and split button.
    /// </summary>
    public class ActionTabModel
    {
        public MemberInfo Command { get; set; }

        public GrasslandActionTabAttribute Attribute { get; set; }

        public object DataContext { get; set; }

        public PropertyInfo Show { get; set; }

        public PropertyInfo SplitCommand { get; set; }

        public PropertyInfo SplitOptions { get; set; }
    }
}
