/*
 * Exposes the stored per-type access restrictions as one editable collection and writes an edited
 * collection back. GetItem lists every type EntityProvider reports, sorted by full name, then
 * overlays the permission flags of any stored RestrictedAccessSetting with the same type name.
 * Submit turns the selected entries back into flag values, deletes every stored setting and then
 * stores the new ones, so after a successful call the store matches the submitted collection.
 */
namespace Grassland.Services
{
    using Foundation;
    using Domain;
    using System.Collections.Generic;
    using System.Linq;
    using Foundation.DTO;
    using Domain.DTO;
    using Microsoft.Practices.Unity;

    public partial class AccessConfigurationCollectionDTOService : IServiceBase<AccessConfigurationCollectionDTO>
    {
        /// <summary>
        /// Unity injects this service, and both methods read and write settings only through it.
        /// </summary>
        [Dependency]
        public IServiceBase<RestrictedAccessSetting> RestrictedAccessSettings { get; set; }

        public AccessConfigurationCollectionDTO GetItem(string id, string[] includes = null)
        {
            AccessConfigurationCollectionDTO result = new AccessConfigurationCollectionDTO()
            {
                AccessConfigurationDTOs = EntityProvider.GetTypes().Select(x => new AccessConfigurationDTO()
                {
                    TypeFullName = x.FullName,
                })
                .OrderBy(x => x.TypeFullName).ToList()
            };

            var restrictions = this.RestrictedAccessSettings.GetCollection();

            restrictions.ToList().ForEach(x => 
            {
                // A stored setting whose type name is not among the known types is skipped, so its
                // flags never appear in the result.
                if (result.AccessConfigurationDTOs.Any(y => y.TypeFullName == x.TypeFullName))
                {
                    var temp = result.AccessConfigurationDTOs.First(y => y.TypeFullName == x.TypeFullName);

                    // Each right is tested on its own: a setting holding View | Update gives View
                    // and Update true and the other three false.
                    temp.View = x.Permissions.HasFlag(AccessPermission.View);
                    temp.List = x.Permissions.HasFlag(AccessPermission.List);
                    temp.Create = x.Permissions.HasFlag(AccessPermission.Create);
                    temp.Update = x.Permissions.HasFlag(AccessPermission.Update);
                    temp.Delete = x.Permissions.HasFlag(AccessPermission.Delete);
                }
            });
            

            return result;
        }

        public AccessConfigurationCollectionDTO Submit(AccessConfigurationCollectionDTO model)
        {
            // Entries with FullRestrict false are left out, and because all stored settings are
            // deleted below, those types end up with no stored setting.
            var newAcdList = model.AccessConfigurationDTOs.Where(x => !x.FullRestrict.HasValue || x.FullRestrict.Value)
                .Select(x =>
                {

                    // Each unchecked right ORs in Deny instead of its own flag.
                    AccessPermission permission = x.View ? AccessPermission.View : AccessPermission.Deny;
                    permission = permission | (x.List ? AccessPermission.List : AccessPermission.Deny);
                    permission = permission | (x.Create ? AccessPermission.Create : AccessPermission.Deny);
                    permission = permission | (x.Update ? AccessPermission.Update : AccessPermission.Deny);
                    permission = permission | (x.Delete ? AccessPermission.Delete : AccessPermission.Deny);

                    return new RestrictedAccessSetting()
                    {
                        TypeFullName = x.TypeFullName,
                        Permissions = permission
                    };
                });

            // The existing settings are materialized first, so the deletes below run over a fixed
            // snapshot.
            var deletion = this.RestrictedAccessSettings.GetCollection().ToList();

            deletion.ForEach(x => this.RestrictedAccessSettings.Delete(x));

            // The Select above is lazy, so the new settings are built here, after the old ones are
            // gone.
            newAcdList.ToList().ForEach(x => this.RestrictedAccessSettings.Submit(x));

            // The input model is returned unchanged.
            return model;
        }
    }
}
