namespace FileOrganizer.Domains
{
    /// <summary>
    /// Group by constraint
    /// </summary>
    public enum GroupBy
    {
        /// <summary>
        /// DropTime is 0 and is the default when no grouping is given.
        /// </summary>
        DropTime,
        UserTime,
        Reference,
        File
    }
}
