/*
 * Builds ConfigurationDTO views of stored configurations, both for listing and for single lookups.
 * Each method opens its own context with lazy loading, so that a configuration's group-unit chain
 * and version settings can be read through navigation properties. The chain of group units, linked
 * by Child, is flattened into a list mapped with AutoMapper. The list view and GetItemById also
 * carry the current user's read and write rights from AccessAuthorizer, which opens further
 * contexts on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using FileOrganizer.Domains.DTO;
using Grassland.Services;
using FileOrganizer.Domains;
using AutoMapper;

namespace FileOrganizer.Services
{
    public partial class ConfigurationDTOService : IServiceBase<ConfigurationDTO>,ICollectionService<ConfigurationDTO>,IDeleteService<ConfigurationDTO>
    {
        [Dependency]
        public IGrasslandAuthenticationManager AuthenticationManager { get; set; }

        [Dependency]
        public AccessAuthorizer AccessAuthorizer { get; set; }

        [Dependency]
        public IServiceBase<AuditLog> AuditLogs { get; set; }

        [Dependency]
        public IServiceBase<NorrilorUser> Users { get; set; }

        public IEnumerable<ConfigurationDTO> GetCollection(string query = null, string[] includes = null)
        {
            using (var context = new FileOrganizerContext())
            {
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;

                var result = new List<ConfigurationDTO>();

                // Returns every configuration whose audit record is not marked deleted.
                var data = context.FileOrganizerConfigurations.Where(x => !x.Audit.Deleted).ToList().ToList();

                data.ForEach(x =>
                {
                    var unit = new List<GroupUnitDTO>();

                    // Example: a unit chain A to B to C yields GroupUnits [A, B, C], root first; a
                    // configuration without a root unit gets an empty list.
                    if (x.FileOrganizerGroupUnit != null)
                    {
                        unit.Add(Mapper.Map<GroupUnitDTO>(x.FileOrganizerGroupUnit));

                        var child = x.FileOrganizerGroupUnit;

                        while(child.Child != null)
                        {
                            unit.Add(Mapper.Map<GroupUnitDTO>(child.Child));

                            child = child.Child;
                        }
                    }

                    // The two AccessAuthorizer calls each reload the configuration in a separate
                    // context, so n configurations cost about 2n extra loads plus super-user
                    // lookups. ManualVersion is true only when version settings exist and their
                    // Mode is Manual.
                    result.Add(new ConfigurationDTO()
                    {
                        Id = x.Id,
                        Name = x.Name,
                        DestinationPath = x.DestinationPath,
                        GroupUnits = unit,
                        ReadAccess = AccessAuthorizer.GatewayReadAccess(x.Id, AuthenticationManager.CurrentUser),
                        WriteAccess = AccessAuthorizer.GatewayWriteAccess(x.Id, AuthenticationManager.CurrentUser),
                        ManualVersion = x.VersionControlDetail != null && x.VersionControlDetail.Mode == VersioningMode.Manual
                    });
                });


                return result;
            }
        }

        public ConfigurationDTO GetItem(string id, string[] includes = null)
        {
            using (var context = new FileOrganizerContext())
            {
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;

                // The string id must parse as an integer, or Convert.ToInt32 throws; an unknown id
                // leaves data null.
                var data = context.FileOrganizerConfigurations.Find(Convert.ToInt32(id));

                var unit = new List<GroupUnitDTO>();

                if (data.FileOrganizerGroupUnit != null)
                {

                    unit.Add(Mapper.Map<GroupUnitDTO>(data.FileOrganizerGroupUnit));

                    var child = data.FileOrganizerGroupUnit;

                    while (child.Child != null)
                    {
                        unit.Add(Mapper.Map<GroupUnitDTO>(child.Child));

                        child = child.Child;
                    }
                }



                // This view sets WithWebAccess but does not set ReadAccess or WriteAccess, unlike
                // GetItemById.
                return new ConfigurationDTO()
                {
                    Id = data.Id,
                    Name = data.Name,
                    DestinationPath = data.DestinationPath,
                    GroupUnits = unit,
                    WithWebAccess = data.WebAccess
                };


            }
        }

        public ConfigurationDTO GetItemById(int? id, string[] includes = null)
        {

            using (var context = new FileOrganizerContext())
            {
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;

                var data = context.FileOrganizerConfigurations.Find(id);



                var unit = new List<GroupUnitDTO>();

                if (data.FileOrganizerGroupUnit != null)
                {

                    unit.Add(Mapper.Map<GroupUnitDTO>(data.FileOrganizerGroupUnit));

                    var child = data.FileOrganizerGroupUnit;

                    while (child.Child != null)
                    {
                        unit.Add(Mapper.Map<GroupUnitDTO>(child.Child));

                        child = child.Child;
                    }
                }

                // Unlike GetItem, this view fills ReadAccess and WriteAccess for the current user
                // and does not set WithWebAccess.
                return new ConfigurationDTO()
                {
                    Id = data.Id,
                    Name = data.Name,
                    DestinationPath = data.DestinationPath,
                    GroupUnits = unit,
                    ReadAccess = AccessAuthorizer.GatewayReadAccess(data.Id, AuthenticationManager.CurrentUser),
                    WriteAccess = AccessAuthorizer.GatewayWriteAccess(data.Id, AuthenticationManager.CurrentUser)
                };


            }
        }

        private int? retrieveUser(string username)
        {
            // Single quotes in the name are doubled inside the string literal; a null name formats
            // as empty, which gives it.Username = ''.
            var user = Users.GetCollection(string.Format("it.Username = '{0}'", username == null ? null : username.Replace("'", "''")));

            // Only a unique match yields an id; no match or several matches return null.
            if (user.Count() == 1)
                return user.First().Id;

            return null;
        }


    }
}
