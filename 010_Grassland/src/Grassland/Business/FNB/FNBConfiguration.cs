using Grassland.Declarative;

namespace Grassland.Business.FNB
{
    /// <summary>
    /// FNB settings: the size of a table on the floor plan, and the KTV booking system the table
    /// map calls at start, reminder and end (BaseAddress + path + the table's payload).
    /// </summary>
    [GrasslandConfigurations]
    public class FNBConfiguration
    {
        public LayoutConfiguration Layout { get; set; }

        public KTVConfiguration KTV { get; set; }
    }

    public class LayoutConfiguration
    {
        public OrderPointConfiguration OrderPoint { get; set; }
    }

    public class OrderPointConfiguration
    {
        /// <summary>
        /// Pixels.
        /// </summary>
        [DefaultConfiguration("50")]
        public int Height { get; set; }

        [DefaultConfiguration("50")]
        public int Width { get; set; }
    }

    public class KTVConfiguration
    {
        public bool Enable { get; set; }

        /// <summary>
        /// Minutes past a booking's end before the table expires.
        /// </summary>
        public double AllowanceTime { get; set; }

        public string BaseAddress { get; set; }

        public string InvokeExternalStart { get; set; }

        public string InvokeExternalEnd { get; set; }

        public string InvokeReminder { get; set; }

        public int RemindBeforeMinutes { get; set; }

        /// <summary>
        /// A booked table is in use from the start, before anything is ordered.
        /// </summary>
        public bool PayFirst { get; set; }
    }
}
