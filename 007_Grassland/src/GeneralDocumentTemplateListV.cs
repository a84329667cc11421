/*
 * Subclass of ListV that adds nothing; its constructor body is empty.
 */
using Grassland.Applications;
using Grassland.Domain;

namespace Grassland
{
    public class GeneralDocumentTemplateListV : ListV
    {
        public GeneralDocumentTemplateListV()
            
        {

        }
    }
}
