namespace FileOrganizer.Domains
{
    /// <summary>
    /// Versioning mode constraint
    /// </summary>
    public enum VersioningMode
    {
        /// <summary>
        /// None is 0, so an unset mode keeps no versions.
        /// </summary>
        None,
        Everytime,
        Period,
        Manual
    }
}
