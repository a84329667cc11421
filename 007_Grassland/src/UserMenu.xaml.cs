namespace Grassland
{
    using Grassland.Infrastructure;
    using Grassland.Declarative;

    /// <summary>
    /// User menu Ribbon tab
    /// </summary>
    [RibbonContextual(typeof(UserContextualMenuV))]
    public partial class UserMenuV
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserMenuV"/> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public UserMenuV(UserMenuVM vm)
        {
            this.InitializeComponent();
            // Ribbon bindings on this tab resolve against the injected view model.
            this.DataContext = vm;
        }
    }
}
