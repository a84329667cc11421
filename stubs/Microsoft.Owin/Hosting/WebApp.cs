// Stand-in for Microsoft.Owin.Hosting (WebApp.Start) with the HttpListener self host: runs the startup
// class's Configuration(IAppBuilder) and serves the built pipeline on the given URL until disposed.
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Owin.Builder;
using Owin;

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        /// <summary>Starts a host on <paramref name="url"/> (e.g. http://*:8080/; a * or + host listens on every address of this machine).</summary>
        public static IDisposable Start<TStartup>(string url)
        {
            var builder = new AppBuilder();
            var startup = Activator.CreateInstance<TStartup>();
            // This stub accepts only a public instance method Configuration(IAppBuilder) on a
            // TStartup built by its parameterless constructor, and throws MissingMethodException
            // otherwise; Katana's startup loader also accepts a static Configuration method.
            var configuration = typeof(TStartup).GetMethod("Configuration", new[] { typeof(IAppBuilder) })
                ?? throw new MissingMethodException(typeof(TStartup).FullName, "Configuration");
            ((Action<IAppBuilder>)Delegate.CreateDelegate(typeof(Action<IAppBuilder>), startup, configuration))(builder);
            return new ListenerHost(url.EndsWith("/") ? url : url + "/", builder.Build());
        }

        private sealed class ListenerHost : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly Func<IOwinContext, Task> app;

            public ListenerHost(string prefix, Func<IOwinContext, Task> app)
            {
                this.app = app;
                listener.Prefixes.Add(prefix);
                listener.Start();
                Task.Run(AcceptAsync);
            }

            private async Task AcceptAsync()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception) when (!listener.IsListening)
                    {
                        return;
                    }
                    catch (HttpListenerException)
                    {
                        continue;
                    }
                    Task.Run(() => HandleAsync(context));
                }
            }

            private async Task HandleAsync(HttpListenerContext exchange)
            {
                try
                {
                    await app(new OwinContext(exchange));
                }
                catch (Exception e)
                {
                    Console.WriteLine("Request failed: " + e);
                    try { exchange.Response.StatusCode = 500; } catch (InvalidOperationException) { }
                }
                finally
                {
                    try { exchange.Response.Close(); } catch (Exception) { }
                }
            }

            public void Dispose()
            {
                listener.Stop();
                listener.Close();
            }
        }
    }
}
