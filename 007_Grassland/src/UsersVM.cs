using Grassland.Applications;
using Grassland.Domain;

namespace Grassland
{
    /// <summary>
    /// Lists the users; an item opens UserDetailV, editing opens UserEditV (its roles).
    /// </summary>
    public class UsersVM : ListVM<User>
    {
        public UsersVM()
            : base(typeof(UserDetailV), typeof(UserEditV), null)
        {
            SetColumn(x => x.Username, "User")
                .SetColumn(x => x.Email)
                .SetColumn(x => x.IsLockedOut, "Locked");
        }
    }
}
