using System;

namespace FileOrganizer.Domains
{
    /// <summary>
    /// Audit log type constraint
    /// </summary>
    public enum AuditLogType
    {
        /// <summary>
        /// Implicit values from 0; add new kinds before Other only if stored values are not
        /// persisted.
        /// </summary>
        Download,
        Upload,
        Create,
        Modify,
        Explore,
        Version,
        Error,
        Delete,
        Other
    }
}
