using Grassland.Applications;

namespace Grassland
{
    /// <summary>
    /// The list of users (UsersVM).
    /// </summary>
    public class UsersV : ListV
    {
    }
}
