// Stand-in for Enterprise Library 5's Security block (Microsoft.Practices.EnterpriseLibrary.Security):
// the authorization provider contract that the project's own providers implement.
using System.Security.Principal;

namespace Microsoft.Practices.EnterpriseLibrary.Security
{
    public interface IAuthorizationProvider
    {
        /// <summary>True when the principal may use the rule named by context.</summary>
        bool Authorize(IPrincipal principal, string context);
    }
}
