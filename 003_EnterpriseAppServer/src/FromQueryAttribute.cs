/*
 * Binds an action parameter from a query-string entry that holds JSON. The attribute gives Web API
 * a binding that carries the parameter's name and type. When the binding runs, it reads that entry
 * from the request URI, deserializes the text into the type with JavaScriptSerializer and stores
 * the result as the parameter value. ServiceActionSelector also builds this binding directly and
 * supplies its own name and type.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Metadata;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.Http;
using System.Web.Script.Serialization;

namespace Enterprise.AppServer
{
    public partial class FromQuery : ParameterBindingAttribute
    {
        public override HttpParameterBinding GetBinding(HttpParameterDescriptor parameter)
        {
            return new FromQueryParameterBinding(parameter)
            {
                ParameterName = parameter.ParameterName,
                ParameterType = parameter.ParameterType
            };
        }

        public partial class FromQueryParameterBinding : HttpParameterBinding
        {
            public FromQueryParameterBinding(HttpParameterDescriptor descriptor)
                : base(descriptor)
            {

            }
            public string ParameterName { get; set; }
            public Type ParameterType { get; set; }

            public override Task ExecuteBindingAsync(ModelMetadataProvider metadataProvider, HttpActionContext actionContext, CancellationToken cancellationToken)
            {
                // Looks up the entry by ParameterName, not by the descriptor's name, so a caller
                // can point the binding at a differently named query key.
                var jsonString = HttpUtility.ParseQueryString(actionContext.Request.RequestUri.Query)[ParameterName];
                var javaScriptSerializer = new JavaScriptSerializer();
                // A missing key yields null, and null or empty text is turned into an empty string
                // before deserializing.
                if (string.IsNullOrEmpty(jsonString))
                    jsonString = string.Empty;
                
                base.SetValue(actionContext, javaScriptSerializer.Deserialize(jsonString, ParameterType));
                // The binding finishes its work synchronously, so it hands back a task that has
                // already completed.
                var tcs = new TaskCompletionSource<AsyncVoid>();
                tcs.SetResult(new AsyncVoid());
                return tcs.Task;
            }
        }
    }
}
