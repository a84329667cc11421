/*
 * Code-behind for a partial class whose parameterless constructor only loads the content defined
 * in its XAML markup.
 */
namespace Grassland
{
    using Grassland.Infrastructure;

    /// <summary>
    /// RibbonContextualTabGroup  control
    /// </summary>
    public partial class UserContextualMenuV 
    {
        public UserContextualMenuV()
        {
            this.InitializeComponent();
        }
    }

}
