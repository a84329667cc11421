/*
 * Audit fields an entity carries: who created and last updated it, when, and a deleted flag.
 */
namespace Grassland.Foundation
{
    using System;

    public interface IAudit
    {
        string CreatedBy { get; set; }
        DateTime CreatedDate { get; set; }
        string UpdatedBy { get; set; }
        DateTime UpdatedDate { get; set; }
        bool Deleted { get; set; }
    }
}
