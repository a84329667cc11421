using System.ServiceModel;
using System.IO;
using System.Collections.Generic;

namespace Grassland.Foundation
{
    /// <summary>
    /// The stream must be the only body member for WCF to stream it; the name and payload travel as
    /// headers, which the receiver must understand.
    /// </summary>
    [MessageContract]
    public class FileUploadMessage
    {
        /// <summary>
        /// The name of the file.
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public string Filename;

        /// <summary>
        /// Key/Value Payload (contains things like document ids, people, etc).
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public Dictionary<string, string> PayLoad;

        /// <summary>
        /// The file byte stream.
        /// </summary>
        [MessageBodyMember(Order = 1)]
        public Stream FileByteStream;
    }
}
