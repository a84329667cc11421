namespace GarbeZo.Applications
{
    using Velvolor.Applications;
    using Velvolor.Infrastructure;

    /// <summary>
    /// Stock menu entry shown in the side bar.
    /// </summary>
    [SideBar(Header = "Stock", Icon = "Archive", Color = "GoldenRod")]
    public class StockMenuV : MenuItemV
    {
    }
}
