namespace Grassland.Infrastructure.Navigation
{
    /// <summary>
    /// 界面显示模式。 
    /// </summary>
    public enum PaneView
    {
        /// <summary>
        /// 上次界面保持最小化,本界面最大化显示。
        /// </summary>
        MaxDown, //上次界面保持最小化，下次界面最大化显示  

        /// <summary>
        /// 上次界面继续保持最大化显示。
        /// </summary>
        MaxUp, //上次界面保持最大化，下次界面不管  

        /// <summary>
        /// 上次和本次界面都最大化显示。
        /// </summary>
        Combine, //上次、下次界面都最大化显示

        /// <summary>
        /// 上次界面显示，本次弹出最大化显示。
        /// </summary>
        Previous,//而上次界面，显示活动的上一个，不管最大化还是最小化，此次弹出对话框一个最大化的界面
    }
}
