/*
 * Drives the web portal end to end over real HTTP. Each test first seeds gateways or files through
 * the Server helpers, then calls host() to start StartUp on a free loopback port with an
 * HttpClient aimed at it. The using blocks dispose the host and the client, so the listener is
 * stopped before the test ends. The tests cover the token endpoint (client_credentials with an
 * access code), bearer-protected private calls, uploads filed by first letter, JPEG rotation, and
 * the SignalR hub over long polling. Membership of the "Database" collection keeps these tests
 * from running in parallel with the other database tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using FileOrganizer.Common;
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Transports;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FileOrganizer.Tests
{
    /// <summary>
    /// The web portal (StartUp, as WebModule starts it) on a free port of 127.0.0.1, through real HTTP.
    /// </summary>
    [Collection("Database")]
    public class WebTests
    {
        /// <summary>
        /// Only host() reads this, writing it into the NorrilorConfiguration settings as the master
        /// access key.
        /// </summary>
        private const string MasterKey = "master-key";

        /// <summary>
        /// Returns the container as well, so a test can resolve services of the running portal (the
        /// hub test resolves ConnectionManager). The caller owns the started host and the client
        /// and must dispose both.
        /// </summary>
        private static (IUnityContainer, IDisposable, HttpClient) host()
        {
            var settings = new Server.Settings();
            // Set on the settings object that Server.Shell receives next, so the shell is built
            // with this key in place.
            settings.Set<NorrilorConfiguration>().Configure(x => x.MasterAccessKey, MasterKey);
            var container = Server.Shell(settings, Server.NewFolder());
            // The program loads both web hosts' assemblies (003's beside 006's, beside Grassland.exe).
            Assembly.Load("Enterprise.AppServer");
            // The trailing slash matters: with it, relative request URIs such as "token" or
            // "api/Gateway" resolve under the root of this address.
            var address = "http://127.0.0.1:" + Server.FreePort() + "/";
            return (container, WebApp.Start<StartUp>(address), new HttpClient { BaseAddress = new Uri(address) });
        }

        /// <summary>
        /// Posts the client_credentials form with the access code and returns the raw response
        /// without checking it, so each test asserts the status itself.
        /// </summary>
        private static Task<HttpResponseMessage> token(HttpClient client, string accessCode) =>
            client.PostAsync("token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials",
                ["access_code"] = accessCode,
            }));

        [Fact]
        public async Task AnAccessCodeGetsATokenThatOpensItsPrivateGateway()
        {
            var open = Server.AddGateway("Open", Server.NewFolder());
            var closed = Server.AddGateway("Closed", Server.NewFolder(), privateAccess: true, accessCode: "code-" + Guid.NewGuid().ToString("N"));
            var (_, web, client) = host();
            using (web)
            using (client)
            {
                // The anonymous gateway list is a JSON array; each element's gatewayId is
                // collected so the public gateway is shown and the private one is not.
                var listed = JArray.Parse(await client.GetStringAsync("api/Gateway")).Select(x => (int)x["gatewayId"]).ToList();
                Assert.Contains(open.Id, listed);
                Assert.DoesNotContain(closed.Id, listed);

                // Exchanges the private gateway's own access code for a token.
                var issued = await token(client, closed.AccessCode);
                Assert.Equal(HttpStatusCode.OK, issued.StatusCode);
                var bearer = (string)JObject.Parse(await issued.Content.ReadAsStringAsync())["access_token"];

                var request = new HttpRequestMessage(HttpMethod.Get, "api/Gateway/ByAccess");
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
                var answer = await client.SendAsync(request);
                // With the bearer token, ByAccess answers with the gateway the token was issued
                // for, in the "gid" field.
                Assert.Equal(closed.Id, (int)JObject.Parse(await answer.Content.ReadAsStringAsync())["gid"]);
            }
        }

        [Fact]
        public async Task AnUnknownAccessCodeGetsNoTokenAndNoTokenNoPrivateCall()
        {
            var (_, web, client) = host();
            using (web)
            using (client)
            {
                // An unknown code gets 400 from the token endpoint, and a call with no
                // Authorization header gets 401.
                Assert.Equal(HttpStatusCode.BadRequest, (await token(client, "not-a-code")).StatusCode);
                Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("api/Gateway/ByAccess")).StatusCode);
            }
        }

        [Fact]
        public async Task APrivateGatewaysDocumentIsShownOnlyWithItsToken()
        {
            var folder = Server.NewFolder();
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "minutes");
            var closed = Server.AddGateway("Minutes", folder, privateAccess: true, accessCode: "code-" + Guid.NewGuid().ToString("N"));
            var (_, web, client) = host();
            using (web)
            using (client)
            {
                // The same address is requested twice, first anonymously and then with the token,
                // so only the credentials differ.
                var address = $"api/Document?gatewayId={closed.Id}&path=notes.txt";
                Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync(address)).StatusCode);

                var bearer = (string)JObject.Parse(await (await token(client, closed.AccessCode)).Content.ReadAsStringAsync())["access_token"];
                var request = new HttpRequestMessage(HttpMethod.Get, address);
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
                var answer = await client.SendAsync(request);
                Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
                Assert.Contains("minutes", await answer.Content.ReadAsStringAsync());
            }
        }

        [Fact]
        public async Task AnUploadIsFiledUnderTheFirstLetterOfItsName_AndDownloadsBack()
        {
            var folder = Server.NewFolder();
            // GroupBy.File rules make the gateway file each upload under a folder named for its
            // name's first letter, e.g. "apple.txt" goes to "a/apple.txt".
            var gateway = Server.AddGateway("Lettered", folder, with: x => x.FileOrganizerGroupUnit = Server.Rules(new FileOrganizerGroupUnit { GroupBy = GroupBy.File }));
            var (_, web, client) = host();
            using (web)
            using (client)
            {
                // The file part as a browser's form sends it: its name quoted.
                var file = new StringContent("fruit");
                file.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"file\"", FileName = "\"apple.txt\"" };
                // The file part is added without a name argument because its Content-Disposition
                // header already carries one.
                var form = new MultipartFormDataContent { { new StringContent(gateway.Id.ToString()), "gatewayId" }, file };
                Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("api/Transfer/upload", form)).StatusCode);
                // "a%2Fapple.txt" is "a/apple.txt" URL-encoded, so this download proves the upload
                // landed in the lettered folder.
                Assert.Equal("fruit", await client.GetStringAsync($"api/Transfer?gatewayId={gateway.Id}&path=a%2Fapple.txt&download=true"));
            }
            // Checked after the using block, directly on disk under the gateway's folder.
            Assert.Equal("fruit", File.ReadAllText(Path.Combine(folder, "a", "apple.txt")));
        }

        [Fact]
        public async Task ARotatedJpegIsStillAJpeg()
        {
            var folder = Server.NewFolder();
            var gateway = Server.AddGateway("Photos", folder);
            var photo = Path.Combine(folder, "photo.jpg");
            // A 40 by 20 blank bitmap saved as JPEG at the gateway root.
            using (var image = new System.Drawing.Bitmap(40, 20)) image.Save(photo, System.Drawing.Imaging.ImageFormat.Jpeg);
            var (_, web, client) = host();
            using (web)
            using (client)
            {
                // An empty paths array places the file at the gateway root; degree 90 asks for a
                // quarter turn.
                var request = new JObject { ["gatewayId"] = gateway.Id, ["explorerItem"] = new JObject { ["name"] = "photo.jpg" }, ["paths"] = new JArray(), ["degree"] = 90 };
                Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("api/FileExplorer/ImageRotate", new StringContent(request.ToString(), System.Text.Encoding.UTF8, "application/json"))).StatusCode);
            }
            // A quarter turn swaps the sides, so 40x20 must come back as 20x40. Comparing one
            // tuple reports the format and both sides in a single failure.
            using (var rotated = System.Drawing.Image.FromFile(photo))
                Assert.Equal((System.Drawing.Imaging.ImageFormat.Jpeg.Guid, 20, 40), (rotated.RawFormat.Guid, rotated.Width, rotated.Height));
        }

        [Fact]
        public async Task TheHubAnswersACallAndDeliversAPushToThePeer()
        {
            var (container, web, client) = host();
            using (web)
            using (client)
            using (var hub = new HubConnection(client.BaseAddress.ToString(), new Dictionary<string, string> { ["user"] = "peer" }))
            {
                // Hub callbacks arrive on SignalR threads, so they complete these sources for the
                // test to await. TrySetResult ignores any repeated message instead of throwing.
                var connected = new TaskCompletionSource<bool>();
                var pushed = new TaskCompletionSource<PushItem>();
                var proxy = hub.CreateHubProxy("NorrilorHub");
                proxy.On("Connected", () => connected.TrySetResult(true));
                proxy.On<PushItem>("Push", x => pushed.TrySetResult(x));
                await hub.Start(new LongPollingTransport());

                await proxy.Invoke("NotifyConnection");
                // Races the callback against a 10 second delay; Assert.Same fails if the delay
                // finishes first, instead of hanging the test.
                Assert.Same(connected.Task, await Task.WhenAny(connected.Task, Task.Delay(10000)));

                var item = new PushItem { Id = Guid.NewGuid(), Filename = "a.txt", Size = 3 };
                // Addressed by user name "peer", the value the hub connection sent in its "user"
                // query string.
                container.Resolve<ConnectionManager>().PushTo(new ConnectionDTO { UserName = "peer", Address = "127.0.0.1" }, item);
                Assert.Same(pushed.Task, await Task.WhenAny(pushed.Task, Task.Delay(10000)));
                // The task has already completed by this point, so Result does not block.
                Assert.Equal(item.Id, pushed.Task.Result.Id);
                Assert.Equal("a.txt", pushed.Task.Result.Filename);
            }
        }
    }
}
