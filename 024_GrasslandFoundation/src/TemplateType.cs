/*
 * Kinds of document template: MSReporting, Docx or File.
 */
namespace Grassland.Foundation
{
    public enum TemplateType
    {
        MSReporting,
        Docx,
        File
    }
}
