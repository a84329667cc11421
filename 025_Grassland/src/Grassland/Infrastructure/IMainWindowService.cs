namespace Grassland.Infrastructure
{
    /// <summary>
    /// Define some methods for Main Window Service.
    /// </summary>
    public interface IMainWindowService
    {
        /// <summary>
        /// CancelUpdate.
        /// </summary>
        void CancelUpdate();
    }
}
