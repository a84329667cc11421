/*
 * Exposes a file organizer configuration's version-control settings as a DTO. GetItem copies the
 * id, name and detail from the injected configuration service. Submit writes the DTO's detail back
 * onto the stored configuration and stamps its audit fields with the current time and user.
 */
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Grassland.Services;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace FileOrganizer.Services
{
    public class VersionControlDTOService : IServiceBase<VersionControlDTO>
    {
        [Dependency]
        public ServiceBase<FileOrganizerConfiguration> FileOrganizerConfigurations { get; set; }

        [Dependency]
        public IGrasslandAuthenticationManager AuthenticationManager { get; set; }

        public VersionControlDTO GetItem(string id, string[] includes = null)
        {
            var item = this.FileOrganizerConfigurations.GetItem(id, includes);

            var dto = new VersionControlDTO()
            {
                Id = item.Id,
                Name = item.Name,
            };

            dto.VersionControlDetail = item.VersionControlDetail;

            return dto;
        }

        public VersionControlDTO GetItemById(int? id, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public IResultSet<VersionControlDTO> Query(QueryModel query)
        {
            throw new NotImplementedException();
        }
        public VersionControlDTO Submit(VersionControlDTO model)
        {
            using (var entities = new FileOrganizerContext())
            {

                entities.Configuration.LazyLoadingEnabled = true;
                entities.Configuration.ProxyCreationEnabled = true;

                // Find returns null for an unknown id, and the detail assignment below then
                // throws.
                var item = entities.FileOrganizerConfigurations.Find(model.Id);

                var detail = model.VersionControlDetail;
                // A non-zero Id marks an existing detail row, which is attached and flagged
                // Modified so all its columns are updated. A detail with Id 0 is only hooked onto
                // the configuration and is stored as a new row.
                if (model.VersionControlDetail.Id != 0)
                {
                    entities.VersionControlDetails.Attach(model.VersionControlDetail);
                    entities.Entry(detail).State = System.Data.Entity.EntityState.Modified;
                }
                item.VersionControlDetail = detail;


                // The audit stamp goes on the tracked configuration, so it is saved in the same
                // SaveChanges call as the detail.
                item.Audit.UpdatedDate = DateTime.Now;
                item.Audit.UpdatedBy = this.AuthenticationManager.CurrentUser;

                entities.SaveChanges();

                // The incoming model is returned as given, not reread from the database.
                return model;
            }
        }

        public IEnumerable<VersionControlDTO> GetCollection(string query = null, string[] includes = null)
        {
            throw new NotImplementedException();
        }

        public void Delete(VersionControlDTO item)
        {
            throw new NotImplementedException();
        }
    }
}
