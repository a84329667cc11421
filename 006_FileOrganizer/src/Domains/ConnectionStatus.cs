namespace FileOrganizer.Domains
{
    /// <summary>
    /// Connection status constraint
    /// </summary>
    public enum ConnectionStatus
    {
        /// <summary>
        /// Active is 0, so an unset or default value reads as Active.
        /// </summary>
        Active,
        Disabled
    }
}
