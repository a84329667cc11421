/*
 * Header fields of a document: date, id, revision, serial, remark and type name. UpdateRevision is
 * NotMapped, so Entity Framework leaves it out of the database mapping.
 */
namespace Grassland.Foundation
{
    using System;
    using System.ComponentModel.DataAnnotations.Schema;

    public interface IDocument
    {
        DateTime Date { get; set; }
        string DocumentId { get; set; }
        int Revision { get; set; }
        int Serial { get; set; }
        string Remark { get; }

        string DocumentTypeName { get; }

        [NotMapped]
        bool UpdateRevision { get; set; }
    }
}
