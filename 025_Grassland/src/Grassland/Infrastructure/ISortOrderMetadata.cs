namespace Grassland.Infrastructure
{
    /// <summary>
    /// SortOrder Property Metadata data.
    /// </summary>
    public interface ISortOrderMetadata
    {
        /// <summary>
        /// SortOrder.
        /// </summary>
        int SortOrder { get; set;}
    }
}
