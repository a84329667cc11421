using System;
using System.Xml.Serialization;

namespace Grassland.Business.MY.GST
{
	public class GAFCompany
	{

		/// <summary>
		/// Emits one bar-delimited company line with a trailing bar; dates use day/month/year
		/// without padding, and a null string field appears as an empty field.
		/// </summary>
		public string ToGAFString()
		{
			// Example: a period starting 5 March 2015 prints as 5/3/2015, not 05/03/2015.
			return RecordIdentifier + '|' + CompanyName + '|' + CompanyBRN + '|' + CompanyGSTnumber + '|' + PeriodStart.ToString("d/M/yyyy") + '|' + PeriodEnd.ToString("d/M/yyyy") + '|' + FileCreationDate.ToString("d/M/yyyy") + '|' + ProductVersion + '|' + GAFVersion + '|';
		}
        /// <summary>
        /// Record Identification: C (Constant for GAF Company)
        /// </summary>
        public string RecordIdentifier
        {
            get { return "C"; }
        }
        /// <summary>
        /// [BusinessName]: Business name of the Company.
        /// </summary> 
        [XmlElement("BusinessName")]
        public string CompanyName { get; set; }
        /// <summary>
        /// [BusinessRN]: Business registration identification number of the Company.
        /// </summary>
        [XmlElement("BusinessRN")]
        public string CompanyBRN { get; set; }
        /// <summary>
        /// [GSTNumber]: GST Identification Number 
        /// </summary>
        [XmlElement("GSTNumber")]
        public string CompanyGSTnumber { get; set; }
        /// <summary>
        /// [PeriodStart]: Start date of period of submission
        /// </summary>
        [XmlIgnore]
        public DateTime PeriodStart { get; set; }
		/// <summary>
		/// The XML uses ISO dates while the bar file uses d/M/yyyy, so the two formats must not
		/// share one formatter.
		/// </summary>
		[XmlElement("PeriodStart")]
		public string PeriodStartString
		{
			get { return PeriodStart.ToString("yyyy-MM-dd"); }
			// Parsing uses the current culture and throws on bad input, which fails the whole
			// deserialization.
			set { PeriodStart = DateTime.Parse(value); }
		}
        /// <summary>
        /// [PeriodEnd]: End date of period of submission
        /// </summary>
        [XmlIgnore]
        public DateTime PeriodEnd { get; set; }
		[XmlElement("PeriodEnd")]
		public string PeriodEndString
		{
			get { return PeriodEnd.ToString("yyyy-MM-dd"); }
			set { PeriodEnd = DateTime.Parse(value); }
		}
        /// <summary>
        /// [GAFCreationDate]: Date the GAF file was created 
        /// </summary>
        [XmlIgnore]
        public DateTime FileCreationDate { get; set; }
		[XmlElement("GAFCreationDate")]
		public string FileCreationDateString
		{
			get { return FileCreationDate.ToString("yyyy-MM-dd"); }
			set { FileCreationDate = DateTime.Parse(value); }
		}
        /// <summary>
        /// [ProductVersion]: Software product version 
        /// </summary>
        public string ProductVersion { get; set; }
        /// <summary>
        /// [GAFVersion]: GAF software version 
        /// </summary>
        public string GAFVersion { get; set; }
	}
}
