/*
 * Serializable entity storing a document template file: its name, contents, path, document type
 * and last update time, mapped to the Data context. The file contents are kept in the row itself,
 * and the template kind is derived from the file name without being stored.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Grassland.Foundation;
using Grassland.Declarative;
using System.Runtime.Serialization;

namespace Grassland.Domain
{
    [DataContextName(Name = "Data")]
    [AutoNotifyPropertyChanged]
    [DataContractAttribute]
    public class DocumentTemplate : GrasslandStandardEntity
    {
        private string filename;
        [ItemIdentifier]
        [DataMember]
        
        public string Filename
        {
            get 
            {
                return this.filename;
            }
            set
            {
                this.filename = value;
            }
        }
        
        /// <summary>
        /// The whole file is stored as a byte array in an image column, with no length limit.
        /// </summary>
        private byte[] fileStream;
        [MaxLength]
        [Column(TypeName="image")]
        [DataMember]
        public byte[] FileStream
        {
            get 
            {
                return this.fileStream;
            }
            set
            {
                this.fileStream = value;
            }
        }
        
        private string path;
        [DataMember]
        
        public string Path
        {
            get 
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }
        
        private string documentType;
        [DataMember]
        
        public string DocumentType
        {
            get 
            {
                return this.documentType;
            }
            set
            {
                this.documentType = value;
            }
        }
        
        private DateTime updatedDate;
        [DataType(DataType.DateTime)]
        [DataMember]
        
        public DateTime UpdatedDate
        {
            get 
            {
                return this.updatedDate;
            }
            set
            {
                this.updatedDate = value;
            }
        }
        /// <summary>
        /// Not stored; worked out from Filename on every read.
        /// </summary>
        [NotMapped]
        public TemplateType Type
        {
            get {
                // "report.rdlc" and "report.rdl" give MSReporting, while "letter.docx" or any
                // other name gives Docx. EndsWith here is case-sensitive, so "REPORT.RDL" gives
                // Docx, and a null Filename throws.
                if (Filename.EndsWith("rdlc") || Filename.EndsWith("rdl"))
                return TemplateType.MSReporting;
                else
                {
                    return TemplateType.Docx;
                }
            }
        }
    }
}
