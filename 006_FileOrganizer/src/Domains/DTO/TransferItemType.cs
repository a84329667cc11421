namespace FileOrganizer.Domains.DTO
{
    /// <summary>
    /// Transfer item type constraint
    /// </summary>
    public enum TransferItemType
    {
        /// <summary>
        /// File is 0, so an uninitialised item reads as a file.
        /// </summary>
        File,
        Folder
    }
}
