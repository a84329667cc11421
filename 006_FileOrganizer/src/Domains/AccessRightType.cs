namespace FileOrganizer.Domains
{
    /// <summary>
    /// Access right types constraint
    /// </summary>
    public enum AccessRightType
    {
        /// <summary>
        /// Members take implicit values 0 to 4, so reordering changes any stored or serialized
        /// values.
        /// </summary>
        FullAccess,
        ReadAccess,
        WriteAccess,
        LimitedReadAccess,
        LimitedWriteAccess
    }
}
