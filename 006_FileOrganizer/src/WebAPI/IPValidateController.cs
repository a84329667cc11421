/*
 * Checks a GUID from the query string against the CloudAssist GUID in the configuration. An exact,
 * case-sensitive match returns 200 OK; anything else, including a missing value, returns 400.
 */
using System;
using System.Collections.Concurrent;
using System.Web.Http;
using Microsoft.Practices.Unity;
using Grassland.Foundation;

using FileOrganizer.Common;

namespace FileOrganizer.WebAPI
{
    [RoutePrefix("api/IPValidate")]
    public class IPValidateController : ApiController
    {

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }


        [Route("CheckIP")]
        public object GetRequestURL(string GUID)
        {
            var cloudAssistGuid = ConfigurationManager.Set<NorrilorConfiguration>().Get(x => x.CloudAssist.Guid).ToString();

            if (GUID != null && GUID == cloudAssistGuid)
                return Ok();
            else return BadRequest();
        }
    }
}
