namespace Grassland.Foundation
{
    /// <summary>
    /// Describes the various states that business entities may be in
    /// DocumentStates < 1K, InactiveState 1k-3k, ActiveStates 3-6K, EndStates >6K
    /// </summary>
    public enum EntityState
    {
        /// <summary>Default State.</summary>
        Draft = 0,
        /// <summary>Means the document's life cycle has started, it hasn't been closed yet</summary>
        Open = 1000,
        /// <summary>Means the document has ended, already balanced, works are done</summary>
        Closed = 8000,
        /// <summary>Means the document has ended, already balanced, works are done</summary>
        Done = 8001,
        /// <summary>Means the document has already canceled</summary>
        Canceled = 9000,
        /// <summary>
        /// Like Canceled, an end state above 6000.
        /// </summary>
        Void = 9001
    }
}
