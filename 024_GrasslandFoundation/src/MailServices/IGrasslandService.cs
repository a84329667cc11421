/*
 * WCF contract exposed as a web endpoint. SendEmail and RetrieveOnlineResources are POST
 * operations with wrapped bodies, so each parameter travels as a named member of the request body.
 * ReloadResources is a GET on the reloadresources path that returns JSON.
 */
using Grassland.Foundation.OnlineResourceServices;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Grassland.Foundation.MailServices
{
  [ServiceContract]
  public  interface IGrasslandService
    {

        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "POST", UriTemplate = "SendEmail", BodyStyle = WebMessageBodyStyle.Wrapped)]
        void  SendEmail(GrasslandEmail mail);
        [System.ServiceModel.OperationContract]        
        [WebInvoke(Method = "POST", UriTemplate = "RetrieveOnlineResources", BodyStyle = WebMessageBodyStyle.Wrapped)]
        List<OnlineResource> RetrieveOnlineResources(string productName, string version, string context);

        [OperationContract]
        [WebGet(UriTemplate = "reloadresources", ResponseFormat = WebMessageFormat.Json)]
        string ReloadResources();
    }
}
