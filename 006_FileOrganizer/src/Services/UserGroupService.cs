/*
 * Saves a user group together with changes to its user membership. It reads the users added to and
 * removed from the group's NorrilorUsers collection from the entity's change tracking, attaches
 * the group and each user to the context, and applies the membership changes. It then saves and
 * passes on to the base submit.
 */
using FileOrganizer.Domains;
using Grassland.Services;
using System.Linq;

namespace FileOrganizer.Services
{
    public class UserGroupService : ServiceBase<UserGroup>
    {
        protected override void SubmitCore(Grassland.Foundation.IGrasslandDataContext entities, UserGroup model)
        {
            // entities must be a FileOrganizerContext; otherwise context is null and the first
            // call on it throws.
            var context = entities as FileOrganizerContext;

            /* handle users changes */
            var added = model.EntityHandler.ObjectsAddedToCollections.ContainsKey(nameof(model.NorrilorUsers)) ? model.EntityHandler.ObjectsAddedToCollections[nameof(model.NorrilorUsers)].OfType<NorrilorUser>().ToList() : new System.Collections.Generic.List<NorrilorUser>();
            var removed = model.EntityHandler.ObjectsRemovedFromCollections.ContainsKey(nameof(model.NorrilorUsers)) ? model.EntityHandler.ObjectsRemovedFromCollections[nameof(model.NorrilorUsers)].OfType<NorrilorUser>().ToList() : new System.Collections.Generic.List<NorrilorUser>();

            /* First we remove the added users from the model */
            added.ForEach(x => model.NorrilorUsers.Remove(x));
            /* now our patient is ready for the database update */
            var efUserGroup = context.UserGroups.Attach(model);
            /* we can use the added, removed again, but get the attached counterpart from the database and add it to the collection */
            added.ForEach(x =>
            {
                var user = context.NorrilorUsers.Attach(x);
                efUserGroup.NorrilorUsers.Add(user);
            });
            removed.ForEach(x =>
            {
                var user = context.NorrilorUsers.Attach(x);
                efUserGroup.NorrilorUsers.Remove(user);
            });
            context.ApplyChanges(efUserGroup);
            context.SaveChanges();

            base.SubmitCore(entities, model);
        }
    }
}
