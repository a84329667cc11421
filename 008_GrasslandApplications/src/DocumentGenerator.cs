/*
 * Base for generators that turn a template and view data into document generation data; subclasses
 * supply PrepareData.
 */
using Grassland.Domain;
using System.Linq;

namespace Grassland.Applications
{
    public abstract class DocumentGenerator<T>: IDocumentGenerator<T>
    {
        public abstract Grassland.Foundation.DocumentGenerationData PrepareData(DocumentTemplate template = null
            , Grassland.Foundation.DocumentViewData viewData = null);

        /// <summary>
        /// Copies from the stream's current position to its end in 16 KB chunks, so a 40 KB stream
        /// is read as 16, 16 and 8 KB. The input stream is not closed.
        /// </summary>
        protected static byte[] readFully(System.IO.Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
