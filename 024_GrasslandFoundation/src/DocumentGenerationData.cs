using System;
using System.Collections.Generic;

namespace Grassland.Foundation
{
    /// <summary>
    /// Input for building one document from a template; the lists are created empty so callers can
    /// add to them without null checks.
    /// </summary>
    public class DocumentGenerationData
    {

        public DocumentGenerationData()
        {
            this.Data = new List<Tuple<string, object>>();
            this.Parameters = new List<Tuple<string, object>>();
        }

        /// <summary>
        /// Binary representation of the Template
        /// </summary>
        public Byte[] TemplateStream { get; set; }

        /// <summary>
        /// The Name of the File to Create
        /// </summary>
        public string DocumentName { get; set; }

        /// <summary>
        /// The cachename value pair that 
        /// </summary>
        public List<Tuple<string, object>> Data { get; set; }

        /// <summary>
        /// The data you want to inject into the templates (this could be dynamic link queries or attachments
        /// depending on the type of templte being used.
        /// </summary>
        public List<Tuple<string, object>> Parameters { get; set; }

        /// <summary>
        /// The Type of Template
        /// </summary>
        public TemplateType Type { get; set; }
    }
}
