namespace Grassland.Infrastructure
{
    /// <summary>
    /// 请求窗口关闭。
    /// </summary>
    public interface IConfirmCloseRequest
    {
        /// <summary>
        /// 关闭请求处理方法实现。
        /// </summary>
        /// <returns></returns>
        bool ConfirmCloseRequest();

        /// <summary>
        /// 数据是否被修改。
        /// </summary>
        bool IsModified { get; }
    }
}
