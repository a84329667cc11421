/*
 * Copies the state recorded by each change-tracking entity's EntityHandler onto its Entity
 * Framework entry and turns removed collection members into deletions where needed.
 * BaseContext.attach calls it right after attaching a root, so entries already exist for that
 * graph.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using Grassland.Foundation;
using EntityState = System.Data.Entity.EntityState;

namespace Grassland.Domain
{
    public static class ContextHelpers
    {
        /// <summary>
        /// This extension method will apply the state changes
        /// uses in methods junsuch as ApplyChanges to get a context
        /// to see what has been changed in an object.
        /// </summary>
        /// <param name="context">this</param>
        public static void ApplayStateChanges(this DbContext context)
        {
            var stateInfo = context.ChangeTracker.Entries<IId>();

            // Covers every tracked entry whose entity implements IGrasslandChangeTracker, not only
            // the root just attached.
            foreach (DbEntityEntry<IGrasslandChangeTracker> ent in
                context.ChangeTracker.Entries<IGrasslandChangeTracker>())
            {
                var track = ent.Entity as IGrasslandChangeTracker;

                // The handler state overrides whatever state EF gave the entry, such as Unchanged
                // after Attach.
                ent.State = StateHelper.ConvertState(track.EntityHandler.State);
                foreach (var deleted in ent.Entity.EntityHandler.ObjectsRemovedFromCollections.SelectMany(x => x.Value))
                {
                    // Without manual handling, every member removed from a collection is attached
                    // and deleted from the database.
                    if (!ent.Entity.EntityHandler.ManuallyHandle)
                    {
                        context.Set(deleted.GetType()).Attach(deleted);
                        var collectionEntity = context.Entry(deleted);
                        collectionEntity.State=(EntityState.Deleted);
                    }
                    else
                    {
                        // With manual handling, a removed member is deleted only if its own
                        // handler says Deleted; otherwise BaseContext.attach just unlinks it from
                        // the collection.
                        if (deleted is IGrasslandChangeTracker && (deleted as IGrasslandChangeTracker).EntityHandler.State == GrasslandEntityState.Deleted)
                        {
                            context.Set(deleted.GetType()).Attach(deleted);
                            var collectionEntity = context.Entry(deleted);
                            collectionEntity.State = (EntityState.Deleted);
                        }
                    }
                }
            }
        }
    }
}
