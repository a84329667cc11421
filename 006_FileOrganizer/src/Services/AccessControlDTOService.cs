/*
 * Reads and saves the access-control entries of one configuration through AccessControlDTO.
 * GetItem copies the configuration's id, name and entries into a new DTO and accepts that state on
 * its EntityHandler. Submit later reads the handler's recorded additions to and removals from
 * AccessControlDetails. It applies them, together with changed access rights, to the stored
 * configuration in a single SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using FileOrganizer.Domains.DTO;
using Grassland.Services;
using Grassland.Domain;
using FileOrganizer.Domains;

namespace FileOrganizer.Services
{
    public partial class AccessControlDTOService : IServiceBase<AccessControlDTO>,ICollectionService<AccessControlDTO>,IDeleteService<AccessControlDTO>
    {
        [Dependency]
        public ServiceBase<FileOrganizerConfiguration> FileOrganizerConfigurations { get; set; }

        [Dependency]
        public IGrasslandAuthenticationManager AuthenticationManager { get; set; }

        public AccessControlDTO GetItem(string id, string[] includes = null)
        {
            var data = FileOrganizerConfigurations.GetItem(id, includes);

            var result = new AccessControlDTO()
            {
                Id = data.Id,
                Name = data.Name
            };

            // The loaded entity objects themselves are added, not copies, so the DTO shares them
            // with the configuration.
            data.AccessControlDetails.ToList().ForEach(x =>
            {
                result.AccessControlDetails.Add(x);
            });

            // Accepts the just-copied entries on the handler before the DTO is returned; Submit
            // relies on this same handler's added and removed collections.
            result.EntityHandler.AcceptChanges();

            return result;
        }

        public AccessControlDTO Submit(AccessControlDTO model)
        {
            using (var context = new FileOrganizerContext())
            {
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;

                var gateway = context.FileOrganizerConfigurations.Find(model.Id);

                // Existing entries matched by Id only get their AccessRightId copied; no other
                // field of a submitted entry is written back.
                model.AccessControlDetails.ToList().ForEach(x =>
                {
                    var detail = gateway.AccessControlDetails.FirstOrDefault(y => y.Id == x.Id);
                    if(detail != null)
                    {
                        detail.AccessRightId = x.AccessRightId;
                    }
                });

                var newAccounts = new List<AccessControlDetail>();
                // When a key is missing there are no additions or removals, and the list stays
                // empty.
                if (model.EntityHandler.ObjectsAddedToCollections.ContainsKey("AccessControlDetails"))
                {
                    newAccounts = model.EntityHandler.ObjectsAddedToCollections["AccessControlDetails"].OfType<AccessControlDetail>().ToList();
                }

                var removedAccounts = new List<AccessControlDetail>();
                if (model.EntityHandler.ObjectsRemovedFromCollections.ContainsKey("AccessControlDetails"))
                {
                    removedAccounts = model.EntityHandler.ObjectsRemovedFromCollections["AccessControlDetails"].OfType<AccessControlDetail>().ToList();
                }

                newAccounts.ForEach(x => gateway.AccessControlDetails.Add(x));

                removedAccounts.ForEach(x =>
                {
                    var detail = gateway.AccessControlDetails.FirstOrDefault(y => y.Id == x.Id);
                    // Removing through the context's set marks the stored row for deletion rather
                    // than only detaching it from the configuration.
                    context.AccessControlDetails.Remove(detail);
                });


                // The configuration's audit stamp is updated on every save, even when no entry
                // changed.
                gateway.Audit.UpdatedDate = DateTime.Now;
                gateway.Audit.UpdatedBy = AuthenticationManager.CurrentUser;

                context.SaveChanges();
            }


            // After saving, the back-reference from each returned entry to its configuration is
            // cleared.
            model.AccessControlDetails.ToList().ForEach(x => x.FileOrganizerConfiguration = null);

            return model;
        }
    }
}
