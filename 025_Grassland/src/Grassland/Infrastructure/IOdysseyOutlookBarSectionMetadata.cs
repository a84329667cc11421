namespace Grassland.Infrastructure
{
    /// <summary>
    /// What the outlook bar shows for a side-bar view: its header, icon and place among the
    /// sections. A view implements it, or carries an OdysseyOutlookBarSectionMetadata.
    /// </summary>
    public interface IOdysseyOutlookBarSectionMetadata : IHeaderMetadata, IIconMetadata, ISortOrderMetadata
    {
    }
}
