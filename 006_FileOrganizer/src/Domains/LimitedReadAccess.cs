/*
 * Read limits are single bits that combine with bitwise OR into one value.
 */
using System;

namespace FileOrganizer.Domains
{
    /// <summary>
    /// Limited read access constraint
    /// </summary>
    [Flags]
    public enum LimitedReadAccess
    {
        None = 0,
        Delete = 1,
        Username = 2,
        Name = 4,
        Filename = 8,
        FolderName = 16,     
        Schedule = 32,
        TimeLimit = 64,
        /// <summary>
        /// Combining all eight limits gives 1+2+4+…+128 = 255.
        /// </summary>
        PeriodLimit = 128
    }
}
