namespace Grassland.Infrastructure
{
    /// <summary>
    /// 通知显示状态。
    /// </summary>
    public enum DisplayMode
    {
        /// <summary>
        /// 仅供查看阶段.
        /// </summary>
        View,
        /// <summary>
        /// 用于选择阶段.
        /// </summary>
        Select,
        /// <summary>
        /// 用于编辑阶段.
        /// </summary>
        Edit,
        /// <summary>
        /// Shown in a window of its own instead of the data pane.
        /// </summary>
        Window
    }
}
