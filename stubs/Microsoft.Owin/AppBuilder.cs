// Stand-in for Owin's IAppBuilder and Microsoft.Owin.Builder.AppBuilder: an ordered list of middleware
// built into one request handler.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Owin
{
    public interface IAppBuilder
    {
        IAppBuilder Use(Func<IOwinContext, Func<Task>, Task> handler);
    }
}

namespace Microsoft.Owin.Builder
{
    using global::Owin;

    public class AppBuilder : IAppBuilder
    {
        private readonly List<Func<IOwinContext, Func<Task>, Task>> middleware = new List<Func<IOwinContext, Func<Task>, Task>>();

        public IAppBuilder Use(Func<IOwinContext, Func<Task>, Task> handler)
        {
            middleware.Add(handler);
            return this;
        }

        /// <summary>Chains the middleware in the order added; a request no middleware answers gets 404.</summary>
        public Func<IOwinContext, Task> Build()
        {
            Func<IOwinContext, Task> app = context =>
            {
                context.Response.StatusCode = 404;
                return Task.FromResult(0);
            };
            for (var i = middleware.Count - 1; i >= 0; i--)
            {
                var handler = middleware[i];
                var next = app;
                app = context => handler(context, () => next(context));
            }
            return app;
        }
    }
}

namespace Microsoft.Owin.Extensions
{
    /// <summary>Stages of the integrated pipeline; kept so the namespace callers import exists (self host runs one stage).</summary>
    public enum PipelineStage
    {
        Authenticate,
        PostAuthenticate,
        Authorize,
        PostAuthorize,
        ResolveCache,
        PostResolveCache,
        MapHandler,
        PostMapHandler,
        AcquireState,
        PostAcquireState,
        PreHandlerExecute,
    }
}
