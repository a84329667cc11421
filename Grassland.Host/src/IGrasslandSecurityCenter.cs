using Grassland.Domain;
using System.Collections.Generic;
using System.ServiceModel;

namespace Grassland.Host
{
    /// <summary>
    /// Log in, users and roles of the server, for the clients' security guard and authorization
    /// provider.
    /// </summary>
    [ServiceContract]
    public interface IGrasslandSecurityCenter
    {
        [OperationContract]
        bool Authenticate(string username, string password);

        [OperationContract]
        bool CreateUser(string username, string password, string email);

        [OperationContract]
        void ChangePassword(string username, string oldPassword, string newPassword);

        [OperationContract]
        void AddUserToRole(string username, string[] roles);

        [OperationContract]
        void ResetPassword(string username);

        [OperationContract]
        void UnblockUser(string username);

        [OperationContract]
        string[] GetRoles(string username);

        /// <summary>
        /// Every role with its authorization rights.
        /// </summary>
        [OperationContract]
        List<Role> GetAuthorizations();
    }
}
