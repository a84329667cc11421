using Grassland.Declarative;

namespace Grassland
{
    /// <summary>
    /// The shell's own permissions: users, roles, document numbering and settings. Each bool is
    /// one rule a role can be granted; RoleEditVM shows them as a tree.
    /// </summary>
    [AuthorizationRules]
    public class GrasslandAuthorizationRules
    {
        public UserRules User { get; set; }
        public RoleRules Role { get; set; }
        public DocumentRules Document { get; set; }
        public bool Configuration { get; set; }
    }

    public class UserRules
    {
        public bool View { get; set; }
        public bool Create { get; set; }
        public bool ChangeRole { get; set; }
        public bool ResetPassword { get; set; }
        public bool LockUnlockUser { get; set; }
    }

    public class RoleRules
    {
        public bool View { get; set; }
        public bool Update { get; set; }
    }

    public class DocumentRules
    {
        public bool Update { get; set; }
    }
}
