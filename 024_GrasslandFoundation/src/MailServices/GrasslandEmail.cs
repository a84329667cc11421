/*
 * Mail message types. FileAttachment carries a file name and its content as a Base64 string for
 * DataContract serialization. GrasslandEmail is a Serializable message with a sender, To and CC
 * lists, subject, content and attachments.
 */
namespace Grassland.Foundation.MailServices
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class FileAttachment
    {
        [DataMember]
        public string FileContentBase64 { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    [Serializable]
    public class GrasslandEmail
    {
        public GrasslandEmailAddress From { get; set; }
        public List<GrasslandEmailAddress> To { get; set; }
        public List<GrasslandEmailAddress> CC { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public List<FileAttachment> Attachments { get; set; }
    }
}
