/*
 * Attaches a detached object graph to an Entity Framework context and turns the change data each
 * object carries into EF entity states before saving. ApplyChanges marks a tracked item as
 * modified or added, gives new collection members negative temporary Ids, then sends the item to
 * add or attach. For items whose EntityHandler has ManuallyHandle set, attach first takes recorded
 * additions out of the collections and puts recorded removals back, attaches the root, lets
 * ApplayStateChanges copy the handler states onto the entries, and then replays the additions and
 * removals on tracked objects. Save commits everything with SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using Grassland.Foundation;
using EntityState = System.Data.Entity.EntityState;
using System.Reflection;
using System.Data.Entity.Core.Objects;

namespace Grassland.Domain
{
    /// <summary>
    /// Shared EF6 base for the Grassland contexts; it works with entities that track their own
    /// changes through IGrasslandChangeTracker.
    /// </summary>
    public class BaseContext<TContext> : DbContext, IGrasslandDataContext
        where TContext : DbContext
      
    {
        /// <summary>
        /// The "name=" form makes EF read the GrasslandConnection connection string from the
        /// configuration file.
        /// </summary>
        protected BaseContext() 
            : this("name=GrasslandConnection")
        {
        }
        public BaseContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
            // With lazy loading and proxies off, related data is loaded only when asked for, and
            // entities this context materializes are of their own types, which add and attach rely
            // on when they look up a set by item.GetType().
            this.Configuration.LazyLoadingEnabled = false;
            this.Configuration.ProxyCreationEnabled = false;
        }

        public virtual void ApplyChanges(object item)
        {
            // Only change-tracking items get their handler state prepared; other objects go
            // straight to add or attach below.
            if (item is IGrasslandChangeTracker)
            {
                // A Deleted handler state is kept; any other state becomes Modified.
                if ((item as IGrasslandChangeTracker).EntityHandler.State != GrasslandEntityState.Deleted)
                {
                    (item as IGrasslandChangeTracker).EntityHandler.MarkAsModified();
                }
                // Id 0 marks a new object; this runs after MarkAsModified, so Added wins.
                if (item is IId && (item as IId).Id == 0)
                    (item as IGrasslandChangeTracker).EntityHandler.MarkAsAdded();

                var addedItems = ((item as IGrasslandChangeTracker).EntityHandler.ObjectsAddedToCollections)
                    .SelectMany(x => x.Value).ToList();

                // Each new member's Id becomes minus its list position: three new members at
                // positions 0, 1 and 2 get 0, -1 and -2. IndexOf returns the first equal element,
                // so a member listed twice gets the lower position.
                addedItems.ForEach(x => { if (x is IId && (x as IId).Id == 0)(x as IId).Id = -addedItems.IndexOf(x); });
            }
            // Manually handled items are always attached, even when new; their entry state is set
            // later from the handler.
            if (item is IGrasslandChangeTracker && (item as IGrasslandChangeTracker).EntityHandler.ManuallyHandle)
            {
                attach(item);
            }
            else
            {

                // Other items are added when their Id is 0 and attached otherwise.
                if (item is IId && (item as IId).Id == 0)
                {
                    add(item);
                }
                else
                {
                    attach(item);
                }
            }
        }

        protected virtual void add(Object item)
        {
            // The non-generic set is chosen from the runtime type, and DbSet.Add puts the item in
            // the Added state.
            Set(item.GetType()).Add(item);
        }

        protected virtual void attach(Object item)
        {

            if (item is IGrasslandChangeTracker && (item as IGrasslandChangeTracker).EntityHandler.ManuallyHandle)
            {

                (item as IGrasslandChangeTracker).EntityHandler.ObjectsAddedToCollections.ToList().
                    ForEach(x =>
                        {
                            // The dictionary key names the collection property; when no property
                            // has that name, the entry is skipped.
                            var collectionProperty = item.GetType().GetProperty(x.Key);
                            if (collectionProperty != null)
                            {
                                // ToList iterates a copy of the recorded members, so changing the
                                // live collection does not affect the loop.
                                x.Value.ToList().ForEach(y =>
                                    {
                                        (collectionProperty.GetValue(item) as System.Collections.IList).Remove(y);
                                    });
                            }
                        });
                (item as IGrasslandChangeTracker).EntityHandler.ObjectsRemovedFromCollections.ToList().
                    ForEach(x =>
                    {
                        var collectionProperty = item.GetType().GetProperty(x.Key);
                        if (collectionProperty != null)
                        {
                            x.Value.ToList().ForEach(y =>
                            {
                                (collectionProperty.GetValue(item) as System.Collections.IList).Add(y);
                            });
                        }
                    });
            }
   						// DbSet.Attach tracks the root and the objects it still reaches as
   						// Unchanged, so members taken out above are not attached yet.
   						this.Set(item.GetType()).Attach(item);
            // Copies each tracked object's handler state onto its EF entry and marks removed
            // members for deletion where required.
            ContextHelpers.ApplayStateChanges(this);
            if (item is IGrasslandChangeTracker && (item as IGrasslandChangeTracker).EntityHandler.ManuallyHandle)
            {
                // Flattens the name-to-members map into one (collection name, member) pair per
                // added member.
                var dottedNewItems= (item as IGrasslandChangeTracker).EntityHandler.ObjectsAddedToCollections.ToList()
                    .SelectMany(x => x.Value.ToList(), (key, x) => new CollectionEntry<string, object>(key.Key, x))
                    .ToList();
                dottedNewItems.ForEach(x=> {
                    // Members with Id 0 are skipped here. Members with a negative temporary Id
                    // are linked and marked as added; the rest are attached and linked.
                    if (x.Value is IId && ((x.Value as IId).Id != 0))
                    {
                        this.Set(x.Value.GetType()).Attach(x.Value);
                        // A negative Id is one of the temporary Ids set in ApplyChanges, so the
                        // member is inserted instead of updated.
                        if ((x.Value as IId).Id < 0)
                        {
                            this.Entry(x.Value).State = EntityState.Added;
                        }
                        if (this.Entry(x.Value).State == EntityState.Deleted)
                        {
                            this.Set(x.Value.GetType()).Attach(x.Value);   
                        }
                        // Putting the member back into the collection once it is tracked lets EF
                        // record the relationship when it detects changes.
                        var collectionProperty = item.GetType().GetProperty(x.CollectionName);
                        if (collectionProperty != null)
                        {
                            var collection = collectionProperty.GetValue(item);
                            (collectionProperty.GetValue(item) as System.Collections.IList).Add(x.Value);
                        }
                    }
                });
                // Removed members are paired with their collection name in the same way.
                var dottedRemovedItems = (item as IGrasslandChangeTracker).EntityHandler.ObjectsRemovedFromCollections.ToList()
                    .SelectMany(x => x.Value.ToList(), (key,x)=>new CollectionEntry<string,object>(key.Key,x))
                    .ToList();
                dottedRemovedItems.ForEach(x=> {
                    if (x.Value is IId && ((x.Value as IId).Id != 0))
                    {
                        // The member is attached first so that taking it out of the collection is
                        // seen as removing a relationship between tracked objects.
                        this.Set(x.Value.GetType()).Attach(x.Value);
                        var collectionProperty = item.GetType().GetProperty(x.CollectionName);
                        if (collectionProperty != null)
                        {
                           var collection = collectionProperty.GetValue(item);
                            (collectionProperty.GetValue(item) as System.Collections.IList).Remove(x.Value);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Runs an Entity SQL query through the underlying ObjectContext with no parameters.
        /// </summary>
        public System.Linq.IQueryable<T> CreateQuery<T>(string queryString)
        {
        	ObjectContext objectContext = ((IObjectContextAdapter)this).ObjectContext;
        	return objectContext.CreateQuery<T>(queryString, new ObjectParameter[0]);
        }

        /// <summary>
        /// Commits all pending entry states; errors from SaveChanges reach the caller.
        /// </summary>
        public void Save()
        {
            SaveChanges();
        }
    }
}
