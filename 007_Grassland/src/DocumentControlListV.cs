/*
 * Declares a list view for document controls that adds nothing beyond ListV's behavior.
 */
namespace Grassland
{
    using Applications;

    public class DocumentControlListV : ListV
    {
        public DocumentControlListV()
        {
        }
    }
}
