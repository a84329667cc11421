using System.ComponentModel;

namespace System.Windows.Data
{
    /// <summary>
    /// A Delegate representing a callback that may be used by a PagedCollectionView, 
    /// in those cases when the set of GroupDescriptions may change as a function of 
    /// the values of particular items within a group, such as MultiLevelGroupedCollections
    /// </summary>
    /// <param name="group">Item whose Level Dependency Property is to be set</param>
    /// <param name="level">Index of DependencyProperty within the table</param>
    public delegate GroupDescription GroupDescriptionSelectorCallback(CollectionViewGroup group, int level);
}
