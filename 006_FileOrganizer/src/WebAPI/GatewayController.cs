/*
 * Lists the gateways the current user may see and maps an authenticated access code to its
 * gateway. It also opens a single gateway by id after an access check. Each answer exposes only
 * the public settings copied into DirectoryRequestVM.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using AutoMapper;

using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using FileOrganizer.WebModels;

namespace FileOrganizer.WebAPI
{
    [RoutePrefix("api/Gateway")]
    public class GatewayController : ApiController
    {
        [Dependency]
        public WebAccessMonitor WebAccessMonitor { get; set; }

        [Dependency]
        public GatewayAccessManager GatewayAccessManager { get; set; }

        [Dependency]
        public IServiceBase<FileOrganizerConfiguration> Gateways { get; set; }

        //Gateway List (Public)
        public object Get()
        {
            WebAccessMonitor.NewRequest(this.Request);

            var FullList = GatewayAccessManager.GetAvailableGateway(User);

            if (FullList != null)
            {
                List<DirectoryRequestVM> Filtered = new List<DirectoryRequestVM>();

                // Only the id, name and access flags are copied, so other gateway fields such as
                // AccessCode are not sent by this list.
                FullList.ForEach(x => { Filtered.Add(new DirectoryRequestVM() { GatewayId = x.Id, GatewayName = x.Name, EnableAccessCode = x.EnableAccessCode, PrivateAccess = x.PrivateAccess, WebAccess = x.WebAccess, EnableUpload = x.EnableUpload }); });

                return Filtered;
            }

            // Null when the access manager returns no list.
            return null;
        }

        //List Directories with Access code accepted (Private)
        [Authorize]
        [Route("ByAccess")]
        public object GetByAccess()
        {
            WebAccessMonitor.NewRequest(this.Request);
            // The authenticated identity name is matched against each gateway's AccessCode, and
            // the first match wins; with no match the response body is null.
            var gateway = GatewayAccessManager.GetAvailableGateway(User).Where(x => x.AccessCode == User.Identity.Name).FirstOrDefault();

            if (gateway != null) return new { gid = gateway.Id };
            else return null;
        }


        //Enter Directory by directory id  (Public with username)
        [Route("ById/{id}")]
        public object PostById(int id)
        {
            // The access check runs before the request is recorded, so rejected callers get a 401
            // and are not passed to WebAccessMonitor.
            if (!GatewayAccessManager.Auth(id, User))
                return Unauthorized();

            //AccessGranted
            WebAccessMonitor.NewRequest(this.Request);

            var gateway = Gateways.GetItemById(id);
            if (gateway != null)
            {
                return new DirectoryRequestVM() { GatewayId = gateway.Id, GatewayName = gateway.Name, EnableAccessCode = gateway.EnableAccessCode, PrivateAccess = gateway.PrivateAccess, WebAccess = gateway.WebAccess, EnableUpload = gateway.EnableUpload };
            }
            return null;
        }
    }
}
