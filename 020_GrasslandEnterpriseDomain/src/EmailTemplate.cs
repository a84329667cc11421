/*
 * Stores a named email template with a subject, multi-line content and a document type string. It
 * is a data-contract entity whose setters each save the old value and pass old and new values to
 * OnPropertyChanged.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Grassland.Declarative;
using Grassland.Domain;

namespace Grassland.Enterprise.Domain
{
   [AutoDataContract]
    public class EmailTemplate : GrasslandStandardEntity
    {
       private string _name;

       [DataMember]
       public string Name
       {
           get { return _name; }
           set
           {
               // The old value is captured before the field changes so OnPropertyChanged receives
               // both. With no equality check, reassigning the same name still reports a change.
               var oldValue = Name;    
               _name = value;
               OnPropertyChanged(s => Name, oldValue, value);
           }
       }

       private string _content;

       /// <summary>
       /// MultilineText asks for a multi-line editor for the body; it imposes no length or format
       /// limit.
       /// </summary>
       [DataMember]
       [DataType(DataType.MultilineText)]
       public string Content
       {
           get { return _content; }
           set
           {
               var oldValue = Content;
               _content = value;
               OnPropertyChanged(s => Content, oldValue, value);
           }
       }

       private string _subject;

       [DataMember]
       public string Subject
       {
           get { return _subject; }
           set
           {
               var oldValue = Subject;
               _subject = value;
               OnPropertyChanged(s => Subject, oldValue, value);
           }
       }

       private string _documentType;

       [DataMember]
       public string DocumentType
       {
           get { return _documentType; }
           set
           {
               var oldValue = DocumentType;
               _documentType = value;
               OnPropertyChanged(s => DocumentType, oldValue, value);
           }
       }
    }
}
