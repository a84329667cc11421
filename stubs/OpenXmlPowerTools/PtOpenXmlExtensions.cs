// Stand-in for OpenXmlPowerTools: reads a package part as an XDocument.
using System.IO;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;

namespace OpenXmlPowerTools
{
    public static class PtOpenXmlExtensions
    {
        public static XDocument GetXDocument(this OpenXmlPart part)
        {
            using (Stream stream = part.GetStream(FileMode.Open, FileAccess.Read))
                return stream.Length == 0 ? new XDocument() : XDocument.Load(stream);
        }
    }
}
