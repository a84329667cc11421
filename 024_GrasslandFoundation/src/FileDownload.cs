using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Grassland.Foundation
{
    /// <summary>
    /// Names a file to fetch, with key/value data that goes along with the request.
    /// </summary>
    [DataContract]
    public class FileDownload
    {
        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        [DataMember]
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the pay load.
        /// </summary>
        /// <value>The pay load.</value>
        [DataMember]
        public Dictionary<string, string> PayLoad { get; set; }
    }
}
