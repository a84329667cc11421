namespace Grassland.Infrastructure.Navigation
{
    #region

    using Microsoft.Practices.Prism.Events;

    #endregion

    /// <summary>
    ///     Used to request the closure of the primary application.
    /// </summary>
    public class CloseApplicationEvent : CompositePresentationEvent<object>
    {
    }
}
