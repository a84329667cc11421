/*
 * User and access management contract. It authenticates and validates credentials, checks a rule
 * with Authorized, creates users and assigns roles. It also changes, resets and unblocks passwords
 * and accounts, and logs out. It exposes the current user name and principal, and raises events
 * when the user changes, logs on or logs off.
 */
namespace Grassland.Foundation
{
    using System;
    using System.Security.Principal;

    public interface IGrasslandSecurityGuard
    {
        void AddUserToRole(string username, string[] roles);
        bool Authenticate(string username, string password);
        bool Authorized(string rule);
        void ChangePassword(string username, string oldPassword, string newPassword);
        bool CreateUser(string username, string password, string email = null);
        string CurrentUser { get; }
        void Logout();
        void ResetPassword(string username);
        void UnblockUser(string username);
        event Action UserChanged;
        event Action UserLogOff;
        event Action UserLogOn;
        IPrincipal UserPrincipal { get; set; }
        bool ValidateUser(string username, string password);
        string Password { get; set; }
        string[] GetRoles(string username);
    }
}
