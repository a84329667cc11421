namespace Grassland.Infrastructure
{
    /// <summary>
    /// Header Property Metadata data.
    /// </summary>
    public interface IHeaderMetadata
    {
        /// <summary>
        /// UI Header.
        /// </summary>
        string Header { get; }
    }
}
