namespace Grassland.Domain
{
    /// <summary>
    /// One member recorded as added to or removed from the named collection property.
    /// </summary>
    public class CollectionEntry<TKey, TValue>
    {
        public CollectionEntry(TKey collectionName, TValue value)
        {
            CollectionName = collectionName;
            Value = value;
        }

        public TKey CollectionName { get; }

        public TValue Value { get; }
    }
}
