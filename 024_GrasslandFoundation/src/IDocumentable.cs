/*
 * An auditable type that also exposes its document header through Document.
 */
namespace Grassland.Foundation
{
    public interface IDocumentable : IAuditable
    {
        IDocument Document { get; }
    }
}
