namespace Grassland.Domain
{
    /// <summary>
    /// A document generator for data of type T; the shell resolves it by the data type a document
    /// view names (GrasslandDocumentViewManager) and calls its PrepareData.
    /// </summary>
    public interface IDocumentGenerator<T> : IDocumentGenerator
    {
    }
}
