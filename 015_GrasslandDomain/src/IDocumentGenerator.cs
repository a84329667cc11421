/*
 * Defines how a template and view data become document generation data.
 */
namespace Grassland.Domain
{
    public interface IDocumentGenerator
    {
        Grassland.Foundation.DocumentGenerationData PrepareData(DocumentTemplate template = null, Grassland.Foundation.DocumentViewData viewData = null);
    }
}
