/*
 * Serializable entity describing a kind of controlled document: a serial number, format strings
 * for document IDs and revisions, a type name, a display name and an optional template. It
 * inherits audit data from GrasslandAuditable and is mapped to the Data context. Each property is
 * a plain field-backed accessor marked DataMember so the DataContract serializer includes it.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Grassland.Foundation;
using Grassland.Declarative;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Grassland.Domain
{
    [AutoNotifyPropertyChanged]
    [DataContractAttribute]
    
    [DataContextName(Name="Data")]
    public class DocumentControl : GrasslandAuditable,IId
    {
        
        private int serial;
        [DataMember]
        
        public int Serial
        {
            get 
            {
                return this.serial;
            }
            set
            {
                this.serial = value;
            }
        }
        
        private string documentIdFormat;
        /// <summary>
        /// Gives the property the label "Document ID Format" wherever data annotation display names
        /// are read.
        /// </summary>
        [Display(Name="Document ID Format")]
        [DataMember]
        
        public string DocumentIdFormat
        {
            get 
            {
                return this.documentIdFormat;
            }
            set
            {
                this.documentIdFormat = value;
            }
        }
        
        private string revisionFormat;
        [DataMember]
        
        public string RevisionFormat
        {
            get 
            {
                return this.revisionFormat;
            }
            set
            {
                this.revisionFormat = value;
            }
        }
        
        private string documentTypeName;
        [DataMember]
        
        public string DocumentTypeName
        {
            get 
            {
                return this.documentTypeName;
            }
            set
            {
                this.documentTypeName = value;
            }
        }
        
        private string name;
        [DataMember]
        
        public string Name
        {
            get 
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        
        /// <summary>
        /// Null means no template; by EF naming convention TemplateId serves as the foreign key for
        /// Template.
        /// </summary>
        private Nullable<int> templateId;
        [DataMember]
        
        public Nullable<int> TemplateId
        {
            get 
            {
                return this.templateId;
            }
            set
            {
                this.templateId = value;
            }
        }
        
        /// <summary>
        /// Navigation to the template; with lazy loading off it is filled only when loaded
        /// explicitly or included in a query.
        /// </summary>
        private DocumentTemplate template;
        [DataMember]
        
        public DocumentTemplate Template
        {
            get 
            {
                return this.template;
            }
            set
            {
                this.template = value;
            }
        }
        
        /// <summary>
        /// Shows the document type name, so an unset type gives null.
        /// </summary>
        public override string ToString()
        {
            return DocumentTypeName;
        }
    }
}
