using Grassland.Domain;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System.Linq;

namespace Grassland.Services
{
    /// <summary>
    /// Reads the document controls (numbering formats and running serial per document type).
    /// </summary>
    public class GrasslandDocumentControlService
    {
        [Dependency]
        public IServiceBase<DocumentControl> DocumentControls { get; set; }

        /// <summary>
        /// The control of a document type, or null when the type has none.
        /// </summary>
        public DocumentControl GetDocumentControl(string documentTypeName)
        {
            return this.DocumentControls.GetCollection().FirstOrDefault(x => x.DocumentTypeName == documentTypeName);
        }
    }
}
