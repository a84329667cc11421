namespace Grassland.Business.FNB.Applications
{
    using Microsoft.Practices.Prism.Events;

    /// <summary>
    /// A table's booking is near or past its end; the table map refreshes the table it carries.
    /// </summary>
    public class TimeoutEvent : CompositePresentationEvent<OrderPointVM>
    {
    }
}
