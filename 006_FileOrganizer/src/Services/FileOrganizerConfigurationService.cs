/*
 * Loads FileOrganizerConfiguration records from a FileOrganizerContext and maps them with
 * AutoMapper into the type returned to callers. GetItemById returns the mapped entity directly.
 * GetItem also walks the entity's FileOrganizerGroupUnit chain through its Child links and
 * rebuilds each link on the mapped result. Both methods open and dispose a new context on every
 * call, and both ignore includes.
 */
namespace FileOrganizer.Services
{
    using System.Data.Entity;
    using System.Linq;
    using FileOrganizer.Domains;
    using Grassland.Domain;
    using Grassland.Services;

    /// <summary>
    /// This class is used to manage File Organizer configuration.
    /// </summary>
    public class FileOrganizerConfigurationService : ServiceBase<FileOrganizerConfiguration>
    {
        /// <summary>
        /// Gets the item with the given identifier. Additional data based on the passed in
        /// include paths will be added to the item before returning.
        /// </summary>
        /// <param name="id">The id of the entity to get.</param>
        /// <param name="includes">The navigation properties to include in the item query.</param>
        /// <returns>
        /// A new instance of type T representing the record defined by the passed in id.
        /// </returns>
        public override FileOrganizerConfiguration GetItemById(int? id, string[] includes = null)
        {
            // Lazy loading and proxies are switched on so that navigation properties can load
            // while mapping runs inside this using block, before the context is disposed.
            using (FileOrganizerContext context = new FileOrganizerContext())
            {
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;
                // Find returns null when no record has this id.
                var entity = context.FileOrganizerConfigurations.Find(id);
                return AutoMapper.Mapper.Map<FileOrganizerConfiguration>(entity);
            }
        }

        /// <summary>
        /// Gets the item with the given identifier. Additional data based on the passed in
        /// include paths will be added to the item before returning.
        /// </summary>
        /// <param name="id">The id of the entity to get.</param>
        /// <param name="includes">The navigation properties to include in the item query.</param>
        /// <returns>
        /// A new instance of type T representing the record defined by the passed in id.
        /// </returns>
        public override FileOrganizerConfiguration GetItem(string id, string[] includes = null)
        {
            using (FileOrganizerContext context = new FileOrganizerContext())
            {
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;
                // The string id must parse as an int, or Convert.ToInt32 throws FormatException. A
                // null id becomes 0.
                var entity = context.FileOrganizerConfigurations.Find(System.Convert.ToInt32(id));
                var mapper = AutoMapper.Mapper.Map<FileOrganizerConfiguration>(entity);
                // The chain is copied only when the mapped configuration has a first group unit.
                if (mapper != null && mapper.FileOrganizerGroupUnit != null)
                {
                    var entityClone = entity.FileOrganizerGroupUnit;
                    var mapperClone = mapper.FileOrganizerGroupUnit;
                    // This walks the entity chain and the mapped chain in step. At each link the
                    // mapped node gets a new child built from the entity's child, then both
                    // cursors move down one level. For a chain A→B→C the loop runs twice and
                    // attaches copies of B and C.
                    while (entityClone.Child != null)
                    {
                        var mapperGroupUnit = AutoMapper.Mapper.Map<FileOrganizerGroupUnit>(entityClone.Child);
                        // The copy's Id is taken from the parent's ChildId, which is cast to int,
                        // so it must hold a value whenever Child is set. The copy's Child and
                        // Parent still point at entity objects until the next pass replaces Child.
                        var child = new FileOrganizerGroupUnit()
                        {
                            Id = (int)entityClone.ChildId,
                            Child = entityClone.Child.Child,
                            ChildId = entityClone.Child.ChildId,
                            Format = entityClone.Child.Format,
                            GroupBy = entityClone.Child.GroupBy,
                            Parent = entityClone.Child.Parent,
                            ParentId = entityClone.Child.ParentId,
                            ReferenceName = entityClone.Child.ReferenceName
                        };
                        // ChildId is set from the copy so that the mapped parent and child agree
                        // on the link.
                        mapperClone.Child = child;
                        mapperClone.ChildId = child.Id;

                        // Both cursors advance together, so the mapped chain ends up exactly as
                        // deep as the entity chain.
                        entityClone = entityClone.Child;
                        mapperClone = mapperClone.Child;
                    }
                }

                // The result is returned still inside the using block, so every lazy load along
                // the chain ran while the context was open.
                return mapper;
            }
        }
    }
}
