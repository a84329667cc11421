/*
 * Runs the gateway's data side against the shared test database: the seeded schema, uploads and
 * downloads through IFileManager, path fencing, versions, deletes, local copies, notification mail
 * and the AutoMapper profile. Each test adds its own gateway row with Server.AddGateway over fresh
 * temp folders from Server.NewFolder, then resolves the service it checks from a new container
 * made by Server.Start or Server.Shell. Uploads are built by the upload helper, which packs a
 * UTF-8 text body and a payload of gateway id, relative path and uploader; store wraps it to get
 * past the rights step where Windows ACLs are missing. Tests that host net.tcp services run on a
 * long-running task of their own, and the mail test answers SMTP itself on the loopback port.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using AutoMapper;
using FileOrganizer.Common;
using FileOrganizer.Applications;
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Foundation;
using Grassland.Host;
using Xunit;

namespace FileOrganizer.Tests
{
    /// <summary>
    /// Joining the xUnit "Database" collection gives these tests the one DatabaseFixture that
    /// rebuilds the database, and keeps them from running in parallel with the other classes of
    /// that collection.
    /// </summary>
    [Collection("Database")]
    public class DataTests
    {
        [Fact]
        public void TheInitializerMakesTheSchemaAndSeedsRightsAndGroups()
        {
            using (var context = new FileOrganizerContext())
            {
                // These counts are what the initializer seeds into the database the fixture has
                // just rebuilt; they hold only while no earlier test in the collection has added
                // rights or groups.
                Assert.Equal(3, context.AccessRights.Count());
                Assert.Equal(2, context.UserGroups.Count());
                // Saving a shared item with its audit's creator and updater filled proves the
                // table exists and takes a row.
                context.SharedItems.Add(new SharedItem { GUID = "g", Name = "n", Path = "p", Audit = new Grassland.Domain.GrasslandAudit { CreatedBy = "t", UpdatedBy = "t" } });
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Filename is the path's last segment and Path keeps the full relative path: for
        /// Path.Combine("2024", "a.txt") the name is "a.txt" and the payload path "2024/a.txt" (the
        /// platform's separator).
        /// </summary>
        private static FileUploadMessage upload(int gatewayId, string path, string text) => new FileUploadMessage
        {
            Filename = Path.GetFileName(path),
            FileByteStream = new MemoryStream(Encoding.UTF8.GetBytes(text)),
            PayLoad = new Dictionary<string, string> { ["GatewayId"] = gatewayId.ToString(), ["Path"] = path, ["UploadBy"] = "tester" },
        };

        [Fact]
        public void TheFileManagerStoresAnUploadInItsGatewayAndHandsItBack()
        {
            // The gateway's folder and the container's data folder are two separate temp folders,
            // so the stored file can only land in the gateway's.
            var folder = Server.NewFolder();
            var gateway = Server.AddGateway("Files", folder);
            var files = Server.Start(new Server.Settings(), Server.NewFolder()).Resolve<IFileManager>();

            // The exception is swallowed so the checks below still run; the file must already be
            // written by then, since the next lines read it.
            try
            {
                files.ManageIncomingFile(upload(gateway.Id, Path.Combine("2024", "a.txt"), "hello"));
            }
            catch (PlatformNotSupportedException)
            {
                // Its last step, letting the stored file inherit the folder's rights, needs Windows ACLs.
            }

            // The test expects the payload path to be taken under the gateway's DestinationPath,
            // with the missing "2024" folder made on the way.
            var stored = Path.Combine(folder, "2024", "a.txt");
            Assert.Equal("hello", File.ReadAllText(stored));
            // A download names the file by its full path, unlike an upload, whose path is relative
            // to the gateway.
            var download = new FileDownload { FileName = stored, PayLoad = new Dictionary<string, string> { ["GatewayId"] = gateway.Id.ToString(), ["DownloadBy"] = "tester" } };
            using (var reader = new StreamReader(files.ManageOutgoingFile(download)))
                Assert.Equal("hello", reader.ReadToEnd());
            // Filtering by the gateway's id ignores logs of other tests' gateways; ordering by Id
            // expects exactly one log per transfer, upload first.
            using (var context = new FileOrganizerContext())
                Assert.Equal(new[] { AuditLogType.Upload, AuditLogType.Download }, context.AuditLogs.Where(x => x.GatewayId == gateway.Id).OrderBy(x => x.Id).Select(x => x.Type).ToArray());
        }

        [Fact]
        public void TheFileManagerRefusesPathsOutsideTheGateway()
        {
            var folder = Server.NewFolder();
            var gateway = Server.AddGateway("Fenced", folder);
            var files = Server.Start(new Server.Settings(), Server.NewFolder()).Resolve<IFileManager>();

            // "../escaped.txt" resolves to the gateway folder's parent, which must be refused
            // before anything is written.
            Assert.Throws<UnauthorizedAccessException>(() => files.ManageIncomingFile(upload(gateway.Id, Path.Combine("..", "escaped.txt"), "x")));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(folder), "escaped.txt")));
            // GetTempFileName makes an empty file in the temp folder, the parent of the gateway's
            // folder, so this download names an existing file outside the gateway.
            var elsewhere = Path.GetTempFileName();
            var download = new FileDownload { FileName = elsewhere, PayLoad = new Dictionary<string, string> { ["GatewayId"] = gateway.Id.ToString(), ["DownloadBy"] = "tester" } };
            Assert.Throws<UnauthorizedAccessException>(() => files.ManageOutgoingFile(download));
        }

        private static void store(IFileManager files, int gatewayId, string path, string text)
        {
            try
            {
                files.ManageIncomingFile(upload(gatewayId, path, text));
            }
            catch (PlatformNotSupportedException)
            {
                // The stored file's rights (Windows ACLs), its last step.
            }
        }

        /// <summary>A stream client's channel factory that keeps the channels it makes.</summary>
        private class Channels : ChannelFactory<IGrasslandStreamService>
        {
            /// <summary>
            /// Every channel the factory hands out is kept here so the test can read its State
            /// after the proxy has finished with it.
            /// </summary>
            public readonly List<IClientChannel> Made = new List<IClientChannel>();
            public Channels(System.ServiceModel.Channels.Binding binding, string address) : base(binding, address) { }

            public override IGrasslandStreamService CreateChannel(EndpointAddress address, Uri via)
            {
                // The cast holds because the channels a WCF ChannelFactory makes also implement
                // IClientChannel.
                var channel = base.CreateChannel(address, via);
                Made.Add((IClientChannel)channel);
                return channel;
            }
        }

        [Fact]
        public void TheStreamProxyClosesTheChannelOfAnUpload()
        {
            // On a thread of its own: under Mono a net.tcp host or channel leaves a transaction open on its thread.
            Task.Factory.StartNew(() =>
            {
                // GetAwaiter().GetResult() on the task below rethrows a failed assertion from this
                // thread on the test's own thread, unwrapped.
                var container = Server.Shell(new Server.Settings(), Server.NewFolder());
                var gateway = Server.AddGateway("Streamed", Server.NewFolder());
                // Streamed transfer lets the upload's body travel as a stream, and no security
                // keeps the loopback test free of credentials.
                var binding = new NetTcpBinding(SecurityMode.None) { TransferMode = TransferMode.Streamed };
                var address = "net.tcp://127.0.0.1:" + Server.FreePort() + "/StreamService";
                // The host resolves its service instances from the test's container, so the
                // service sees the same database and settings as the gateway added above.
                var host = new UnityServiceHost(typeof(GrasslandStreamService)) { Container = container };
                host.AddServiceEndpoint(typeof(IGrasslandStreamService), binding, address);
                host.Open();
                try
                {
                    var proxy = container.Resolve<StreamProxy>();
                    var channels = new Channels(binding, address);
                    // Swapping in the recording factory makes every channel the proxy opens for
                    // this upload visible to the assertion.
                    proxy.ChannelFactory = channels;
                    proxy.TransferFileWithMessageContract(upload(gateway.Id, "a.txt", "hello"));

                    // Single() also fails when the upload opened more than one channel or none.
                    Assert.Equal(CommunicationState.Closed, channels.Made.Single().State);
                }
                finally
                {
                    // Closing in finally frees the port even when an assertion fails.
                    host.Close();
                }
            }, TaskCreationOptions.LongRunning).GetAwaiter().GetResult();
        }

        /// <summary>Runs the action with this process's local clock at UTC+hours (the machine's clock is left alone).</summary>
        private static void inZone(int hours, Action action)
        {
            // The previous TZ is kept so the process's zone can be restored.
            var zone = Environment.GetEnvironmentVariable("TZ");
            // Etc/GMT zones count the other way round: hours 5 gives "Etc/GMT-5", which is UTC+5,
            // and hours -3 gives "Etc/GMT+3", UTC-3.
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (hours > 0 ? "-" : "+") + Math.Abs(hours));
            // Without clearing the cache TimeZoneInfo.Local would keep the zone read before the
            // change.
            TimeZoneInfo.ClearCachedData();
            try { action(); }
            finally
            {
                // Setting null removes TZ again when it was unset before.
                Environment.SetEnvironmentVariable("TZ", zone);
                // Cleared a second time so code after the action reads the restored zone.
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void VersionsTwelveHoursApartAreBothKept()
        {
            var versions = Server.NewFolder();
            // Everytime mode asks for a version on each store, written into the separate versions
            // folder.
            var gateway = Server.AddGateway("Versioned", Server.NewFolder(), with: x => x.VersionControlDetail = new VersionControlDetail { Mode = VersioningMode.Everytime, VersionPath = versions });
            var files = Server.Start(new Server.Settings(), Server.NewFolder()).Resolve<IFileManager>();
            // This first store only creates plan.txt; there is nothing yet to version.
            store(files, gateway.Id, "plan.txt", "first");

            // The two versions are taken in one second of one day, at a local hour before noon and twelve hours on.
            while (DateTime.UtcNow.Millisecond > 100) System.Threading.Thread.Sleep(5);
            // With UTC at 09:xx this gives -9, local 00:xx in UTC-9 and 12:xx in UTC+3; at 15:xx
            // it gives -12, local 03:xx and 15:xx in UTC+0, so both stores always fall on one
            // local date; the wait above leaves almost the whole second for them.
            var morning = -Math.Min(DateTime.UtcNow.Hour, 12);
            inZone(morning, () => store(files, gateway.Id, "plan.txt", "second"));
            inZone(morning + 12, () => store(files, gateway.Id, "plan.txt", "third"));

            // Each store versions the content it replaces, so "second" keeps "first" and "third"
            // keeps "second"; sorting makes the order of the folder's listing irrelevant.
            Assert.Equal(new[] { "first", "second" }, Directory.GetFiles(versions).Select(File.ReadAllText).OrderBy(x => x));
        }

        [Fact]
        public void AFileWhoseVersionCannotBeKeptIsNotDeleted()
        {
            var folder = Server.NewFolder();
            // The version path names a file, so no version folder can be made there.
            var gateway = Server.AddGateway("Unversioned", folder, with: x => x.VersionControlDetail = new VersionControlDetail { Mode = VersioningMode.Everytime, VersionPath = Path.GetTempFileName() });
            // The file is written straight into the gateway's folder, not uploaded, so it is the
            // only copy there is.
            File.WriteAllText(Path.Combine(folder, "plan.txt"), "only copy");

            // The explorer's delete names the file relative to the gateway root; the test also
            // expects no exception to escape it.
            Server.Start(new Server.Settings(), Server.NewFolder()).Resolve<FileOrganizer.Services.GatewayExplorerDTOService>().Delete(new GatewayExploreDTO { Id = gateway.Id, Name = "plan.txt" });

            Assert.Equal("only copy", File.ReadAllText(Path.Combine(folder, "plan.txt")));
        }

        [Fact]
        public void ALocalCopyThatCannotReadItsFileIsNotReportedAsCopied()
        {
            var folder = Server.NewFolder();
            var manager = new FileTransferManager { SourceFilePath = Path.Combine(folder, "gone.txt"), DestinationFilePath = Path.Combine(folder, "copy.txt") };
            // The flag records whether CopyCompleted was raised at all.
            var copied = false;
            manager.CopyCompleted += () => copied = true;

            // The missing source must surface as FileNotFoundException, and the completion event
            // must stay silent.
            Assert.Throws<FileNotFoundException>(() => manager.LocalUpload());
            Assert.False(copied);
        }

        /// <summary>An SMTP server on 127.0.0.1:25, the port EmailService sends to, that takes one message.</summary>
        private sealed class Smtp : IDisposable
        {
            /// <summary>
            /// Bound to the fixed port 25 on loopback, so the test needs that port free and open to
            /// this process.
            /// </summary>
            private readonly System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 25);
            private readonly System.Threading.Tasks.Task<string> message;

            public Smtp()
            {
                // Listening starts before the receiving task, so the port already takes
                // connections when the test sends.
                listener.Start();
                message = System.Threading.Tasks.Task.Run(receive);
            }

            /// <summary>
            /// Waits up to ten seconds; null means no mail arrived, which fails the assertions
            /// instead of hanging the test.
            /// </summary>
            public string Message => message.Wait(10000) ? message.Result : null;

            /// <summary>
            /// Plays a minimal SMTP dialogue: greets with 220, answers each command with 250,
            /// answers DATA with 354, then gathers the body until the lone "." line, and returns
            /// only that DATA text with CRLF line ends.
            /// </summary>
            private async System.Threading.Tasks.Task<string> receive()
            {
                using (var client = await listener.AcceptTcpClientAsync())
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                {
                    var data = new StringBuilder();
                    writer.WriteLine("220 localhost");
                    // The dialogue ends on QUIT or when the client closes the connection (ReadLine
                    // gives null).
                    for (var line = reader.ReadLine(); line != null && !line.StartsWith("QUIT"); line = reader.ReadLine())
                    {
                        if (line.StartsWith("DATA"))
                        {
                            writer.WriteLine("354 end with .");
                            for (var text = reader.ReadLine(); text != "."; text = reader.ReadLine()) data.Append(text).Append("\r\n");
                        }
                        // After DATA this reply is the one that accepts the message.
                        writer.WriteLine("250 ok");
                    }
                    writer.WriteLine("221 bye");
                    return data.ToString();
                }
            }

            /// <summary>
            /// Stopping the listener frees port 25 for later tests.
            /// </summary>
            public void Dispose() => listener.Stop();
        }

        [Fact]
        public void ANotificationMailHasTheSubjectAsSubjectAndTheBodyAsBody()
        {
            var settings = new Server.Settings();
            // Settings stores this under the lambda's body text,
            // "x.Notification.Email.SMTPServer".
            settings.Set<NorrilorConfiguration>().Configure(x => x.Notification.Email.SMTPServer, "127.0.0.1");
            settings.Set<NorrilorConfiguration>().Configure(x => x.Notification.Email.SendFrom, "gateways@example.com");
            // The audit log service is expected to mail the gateway's notification address when a
            // log is submitted.
            var logs = Server.Start(settings, Server.NewFolder()).Resolve<IServiceBase<AuditLog>>();
            var gateway = Server.AddGateway("Mailed", Server.NewFolder(), with: x => x.NotificationControlDetail = new NotificationControlDetail { Type = NotificationType.Email, EmailAddress = "owner@example.com" });

            string mail;
            // The SMTP listener is up before the log is submitted, so the mail has somewhere to
            // go.
            using (var smtp = new Smtp())
            {
                logs.Submit(new AuditLog { GatewayId = gateway.Id, Path = "a.txt", Type = AuditLogType.Upload });
                // Read inside the using, before Dispose stops the listener.
                mail = smtp.Message;
            }

            // The two spaces after "by" stand where the log's user would go, and this log sets
            // none; the time after "on" varies and is left unchecked.
            Assert.Contains("\r\nSubject: File: a.txt in Gateway: Mailed has been Upload by  on ", mail);
            // The body follows the blank line that ends the headers and repeats the subject's
            // sentence without user or time.
            Assert.EndsWith("\r\n\r\nFile: a.txt in Gateway: Mailed has been Upload\r\n", mail);
        }

        [Fact]
        public void TheProfileMapsGroupUnitsAndTheirDateFormats()
        {
            // The profile is added to AutoMapper's static Mapper, which the two Map calls below
            // use.
            Mapper.AddProfile<FileOrganizerProfile>();

            // A user-time unit chosen by month maps to the date format "MM".
            var unit = Mapper.Map<FileOrganizerGroupUnit>(new GroupSettingModel { GroupBy = GroupBy.UserTime, DateTimeSelection = DateTimeSelection.Month });
            Assert.Equal("MM", unit.Format);

            // Unit to DTO copies the reference name, grouping and format unchanged.
            var dto = Mapper.Map<GroupUnitDTO>(new FileOrganizerGroupUnit { ReferenceName = "Client", GroupBy = GroupBy.Reference, Format = "x" });
            Assert.Equal(("Client", GroupBy.Reference, "x"), (dto.ReferenceName, dto.GroupBy, dto.Format));
        }
    }
}
