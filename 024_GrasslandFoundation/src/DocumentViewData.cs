using System;
using System.Dynamic;

namespace Grassland.Foundation
{
    /// <summary>
    /// Data starts as an empty ExpandoObject, so members can be added to it dynamically before the
    /// object is handed to a viewer.
    /// </summary>
    public class DocumentViewData
    {
        public DocumentViewData()
        {
            Data = new ExpandoObject();
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public Int32 Id { get; set; }
        /// <summary>
        /// Gets or sets the type of the target.
        /// </summary>
        /// <value>The type of the target.</value>
        public Type TargetType { get; set; }
        
        /// <summary>
        /// The data being shared between the host application and the document viewer.
        /// </summary>
        public dynamic Data { get; set; }

        /// <summary>
        /// Gets or sets the name of the document.
        /// </summary>
        /// <value>
        /// The name of the document.
        /// </value>
        public String DocumentName { get; set; }
        /// <summary>
        /// Gets the type of the document/viewer.
        /// </summary>
        /// <value>
        /// The type of the page.
        /// </value>
        public String DocumentType { get; set; }
    }
}
