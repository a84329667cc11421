/*
 * Turns document view data into the data used to generate a document.
 */
namespace Grassland.Foundation
{
    public interface IDocumentViewManager
    {
        DocumentGenerationData GetDocumentData(DocumentViewData viewData);
    }
}
