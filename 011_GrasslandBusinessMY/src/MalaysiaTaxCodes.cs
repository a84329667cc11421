/*
 * Declares a public class with no members.
 */
namespace Grassland.Business.MY
{
    public class MalaysiaTaxCodes
    {
      
    }
}
