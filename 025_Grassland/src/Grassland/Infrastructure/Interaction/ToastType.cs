namespace Grassland.Infrastructure.Interaction
{
    /// <summary>
    /// ToastType.
    /// </summary>
    public enum ToastType
    {
        /// <summary>
        /// Success
        /// </summary>
        Success,

        /// <summary>
        /// Info.
        /// </summary>
        Info, 

        /// <summary>
        /// Warning.
        /// </summary>
        Warning,

        /// <summary>
        /// Error.
        /// </summary>
        Error,

        /// <summary>
        /// Custom.
        /// </summary>
        Custom
    }
}
