namespace Grassland.Infrastructure
{
    /// <summary>
    /// Declare some DateTimeFilter Select Values.
    /// </summary>
    public enum DateTimeFilterType
    {
        /// <summary>
        /// Day.
        /// </summary>
        Day,

        /// <summary>
        /// Week.
        /// </summary>
        Week,

        /// <summary>
        /// Month.
        /// </summary>
        Month,

        /// <summary>
        /// Year.
        /// </summary>
        Year,

        /// <summary>
        /// Enable the user to select start and end date.
        /// </summary>
        Custom
    }
}
