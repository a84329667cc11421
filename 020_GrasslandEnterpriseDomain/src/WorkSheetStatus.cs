namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// Draft is zero, so a new unset worksheet starts as Draft.
    /// </summary>
    public enum WorkSheetStatus
    {
        /// <summary>
        /// 草稿
        /// </summary>
        Draft,

        /// <summary>
        /// 确定
        /// </summary>
        Approved,

        /// <summary>
        /// 取消
        /// </summary>
        Canceled
    }
}
