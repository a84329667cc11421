using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AutoMapper;
using FileOrganizer.Applications;
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Foundation;
using Grassland.Host;
using Xunit;

namespace FileOrganizer.Tests
{
    [Collection("Database")]
    public class DataTests
    {
        [Fact]
        public void TheInitializerMakesTheSchemaAndSeedsRightsAndGroups()
        {
            using (var context = new FileOrganizerContext())
            {
                Assert.Equal(3, context.AccessRights.Count());
                Assert.Equal(2, context.UserGroups.Count());
                context.SharedItems.Add(new SharedItem { GUID = "g", Name = "n", Path = "p", Audit = new Grassland.Domain.GrasslandAudit { CreatedBy = "t", UpdatedBy = "t" } });
                context.SaveChanges();
            }
        }

        private static FileUploadMessage upload(int gatewayId, string path, string text) => new FileUploadMessage
        {
            Filename = Path.GetFileName(path),
            FileByteStream = new MemoryStream(Encoding.UTF8.GetBytes(text)),
            PayLoad = new Dictionary<string, string> { ["GatewayId"] = gatewayId.ToString(), ["Path"] = path, ["UploadBy"] = "tester" },
        };

        [Fact]
        public void TheFileManagerStoresAnUploadInItsGatewayAndHandsItBack()
        {
            var folder = Server.NewFolder();
            var gateway = Server.AddGateway("Files", folder);
            var files = Server.Start(new Server.Settings(), Server.NewFolder()).Resolve<IFileManager>();

            try
            {
                files.ManageIncomingFile(upload(gateway.Id, Path.Combine("2024", "a.txt"), "hello"));
            }
            catch (PlatformNotSupportedException)
            {
                // Its last step, letting the stored file inherit the folder's rights, needs Windows ACLs.
            }

            var stored = Path.Combine(folder, "2024", "a.txt");
            Assert.Equal("hello", File.ReadAllText(stored));
            var download = new FileDownload { FileName = stored, PayLoad = new Dictionary<string, string> { ["GatewayId"] = gateway.Id.ToString(), ["DownloadBy"] = "tester" } };
            using (var reader = new StreamReader(files.ManageOutgoingFile(download)))
                Assert.Equal("hello", reader.ReadToEnd());
            using (var context = new FileOrganizerContext())
                Assert.Equal(new[] { AuditLogType.Upload, AuditLogType.Download }, context.AuditLogs.Where(x => x.GatewayId == gateway.Id).OrderBy(x => x.Id).Select(x => x.Type).ToArray());
        }

        [Fact]
        public void TheFileManagerRefusesPathsOutsideTheGateway()
        {
            var folder = Server.NewFolder();
            var gateway = Server.AddGateway("Fenced", folder);
            var files = Server.Start(new Server.Settings(), Server.NewFolder()).Resolve<IFileManager>();

            Assert.Throws<UnauthorizedAccessException>(() => files.ManageIncomingFile(upload(gateway.Id, Path.Combine("..", "escaped.txt"), "x")));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(folder), "escaped.txt")));
            var elsewhere = Path.GetTempFileName();
            var download = new FileDownload { FileName = elsewhere, PayLoad = new Dictionary<string, string> { ["GatewayId"] = gateway.Id.ToString(), ["DownloadBy"] = "tester" } };
            Assert.Throws<UnauthorizedAccessException>(() => files.ManageOutgoingFile(download));
        }

        [Fact]
        public void TheProfileMapsGroupUnitsAndTheirDateFormats()
        {
            Mapper.AddProfile<FileOrganizerProfile>();

            var unit = Mapper.Map<FileOrganizerGroupUnit>(new GroupSettingModel { GroupBy = GroupBy.UserTime, DateTimeSelection = DateTimeSelection.Month });
            Assert.Equal("MM", unit.Format);

            var dto = Mapper.Map<GroupUnitDTO>(new FileOrganizerGroupUnit { ReferenceName = "Client", GroupBy = GroupBy.Reference, Format = "x" });
            Assert.Equal(("Client", GroupBy.Reference, "x"), (dto.ReferenceName, dto.GroupBy, dto.Format));
        }
    }
}
