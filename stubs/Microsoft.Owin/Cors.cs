// Stand-in for Microsoft.Owin.Cors: UseCors(CorsOptions.AllowAll) answers preflight requests and lets every
// origin, header and method through, with credentials.
using System.Threading.Tasks;
using Microsoft.Owin.Cors;

namespace Microsoft.Owin.Cors
{
    public class CorsOptions
    {
        private CorsOptions()
        {
        }

        /// <summary>Any origin, header and method, credentials allowed.</summary>
        public static CorsOptions AllowAll { get; } = new CorsOptions();
    }
}

namespace Owin
{
    public static class CorsExtensions
    {
        public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
        {
            // The options argument is never read, so every call behaves as CorsOptions.AllowAll.
            return app.Use((context, next) =>
            {
                var origin = context.Request.Headers["Origin"];
                if (origin == null) return next();

                context.Response.AppendHeader("Access-Control-Allow-Origin", origin);
                context.Response.AppendHeader("Access-Control-Allow-Credentials", "true");
                var preflightMethod = context.Request.Headers["Access-Control-Request-Method"];
                if (context.Request.Method != "OPTIONS" || preflightMethod == null) return next();

                context.Response.AppendHeader("Access-Control-Allow-Methods", preflightMethod);
                var requestedHeaders = context.Request.Headers["Access-Control-Request-Headers"];
                if (requestedHeaders != null) context.Response.AppendHeader("Access-Control-Allow-Headers", requestedHeaders);
                context.Response.StatusCode = 200;
                context.Response.ContentLength = 0;
                return Task.FromResult(0);
            });
        }
    }
}
