/*
 * Base for auditable records that carry a document header. The constructor creates a
 * GrasslandDocument dated today and sets its type name to the runtime class name, so a subclass
 * named Invoice gets "Invoice". DocumentId, Date and Remark pass straight through to that header.
 * Neither these nor the custom text and number slots are mapped to columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Foundation;
using System.Dynamic;

namespace Grassland.Domain
{
	[DataContract]
	[Serializable]
	public class GrasslandDocumentable : GrasslandAuditable, IDocumentable, IAuditable
    {
		public GrasslandDocumentable() : base()
        {
			Document = new GrasslandDocument();
			Document.Date = DateTime.Today;
			Document.DocumentTypeName = GetType().Name;
		}

		[DataMember]
		public GrasslandDocument Document { get; set; }

		[DataMember]
		public bool Archive { get; set; }

		IDocument IDocumentable.Document => Document;

		IAudit IAuditable.Audit => Audit;

		[DataMember]
		[NotMapped]
		public virtual string CustomTextField1 { get; set; }

		[DataMember]
		[NotMapped]
		public virtual string CustomTextField2 { get; set; }

		[DataMember]
		[NotMapped]
		public virtual string CustomTextField3 { get; set; }

		[DataMember]
		[NotMapped]
		public virtual string CustomTextField4 { get; set; }

		[DataMember]
		[NotMapped]
		public virtual string CustomTextField5 { get; set; }

		[DataMember]
		[NotMapped]
		public virtual double CustomNumberField1 { get; set; }

		[DataMember]
		[NotMapped]
		public virtual double CustomNumberField2 { get; set; }

		[DataMember]
		[NotMapped]
		public virtual double CustomNumberField3 { get; set; }

		/// <summary>
		/// Serves as the item identifier. Reading or writing it throws if Document was set to null.
		/// </summary>
		[ItemIdentifier]
		[NotMapped]
		public virtual string DocumentId { get { return Document.DocumentId; } set { Document.DocumentId = value; } }

		[NotMapped]
		public virtual DateTime Date { get { return Document.Date; } set { Document.Date = value; } }

		[DataType(DataType.MultilineText)]
		[NotMapped]
		public virtual string Remark { get { return Document.Remark; } set { Document.Remark = value; } }

		/// <summary>
		/// Casts the inherited integer State both ways without range checks. A State with no
		/// matching EntityState member comes back as an unnamed enum value.
		/// </summary>
		[NotMapped]
		public EntityState GrasslandState
        {
			get
            {
				return (EntityState)State;
            }
			set
            {
				State = (int)value;
            }
        }
	}
}
