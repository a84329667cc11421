/*
 * Records who created and last updated a record and when, plus a Deleted flag, as plain
 * data-contract fields with no change notification.
 */
using Grassland.Foundation;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Grassland.Domain
{
	[DataContract]
	public class GrasslandAudit : IAudit
    {
        /// <summary>
        /// Both dates start at the local time of construction. They come from two separate
        /// DateTime.Now calls, so they may differ slightly.
        /// </summary>
        public GrasslandAudit() : base()
        {
            CreatedDate = DateTime.Now;
            UpdatedDate = DateTime.Now;
        }

		string createdBy;
		[DataMember]
		public string CreatedBy 
		{
			get
			{
				return createdBy;
			}
			set
			{
				createdBy = value;
			}
		}

		DateTime createdDate;
		[DataMember]
		[DataType(DataType.DateTime)]
		public DateTime CreatedDate 
		{
			get
			{
				return createdDate;
			}
			set
			{
				createdDate = value;
			}
		}

		string updatedBy;
		[DataMember]
		public string UpdatedBy 
		{
			get
			{
				return updatedBy;
			}
			set
			{
				updatedBy = value;
			}
		}

		DateTime updatedDate;
		[DataMember]
		[DataType(DataType.DateTime)]
		public DateTime UpdatedDate 
		{
			get
			{
				return updatedDate;
			}
			set
			{
				updatedDate = value;
			}
		}

		/// <summary>
		/// Plain flag; setting it triggers nothing in this class.
		/// </summary>
		bool deleted;
		[DataMember]
		public bool Deleted 
		{
			get
			{
				return deleted;
			}
			set
			{
				deleted = value;
			}
		}
	}
}
