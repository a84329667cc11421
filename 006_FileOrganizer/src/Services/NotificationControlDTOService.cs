/*
 * Reads and saves the notification settings of a gateway configuration. GetItem loads the
 * configuration through FileOrganizerConfigurations and copies its id, name and
 * NotificationControlDetail into the DTO. Submit opens its own FileOrganizerContext, updates or
 * adds the detail, stamps the configuration's audit fields with the current user and time, and
 * saves.
 */
namespace FileOrganizer.Services
{
    using FileOrganizer.Domains;
    using FileOrganizer.Domains.DTO;
    using Grassland.Foundation;
    using Grassland.Foundation.DTO;
    using Grassland.Services;
    using Microsoft.Practices.Unity;
    using System;

    /// <summary>
    /// This class is used to update notification entities.
    /// </summary>
    public partial class NotificationControlDTOService : IServiceBase<NotificationControlDTO>
    {
        /// <summary>
        /// Gets or sets the file organizer configurations.
        /// </summary>
        /// <value>
        /// The file organizer configurations.
        /// </value>
        [Dependency]
        public ServiceBase<FileOrganizerConfiguration> FileOrganizerConfigurations { get; set; }

        /// <summary>
        /// Gets or sets the authentication manager.
        /// </summary>
        /// <value>
        /// The authentication manager.
        /// </value>
        [Dependency]
        public IGrasslandAuthenticationManager AuthenticationManager { get; set; }

        /// <summary>
        /// Gets the item with the given identifier. Additional data based on the passed in
        /// include paths will be added to the item before returning.
        /// </summary>
        /// <param name="id">The id of the entity to get.</param>
        /// <param name="includes">The navigation properties to include in the item query.</param>
        /// <returns>
        /// A new instance of type T representing the record defined by the passed in id.
        /// </returns>
        public NotificationControlDTO GetItem(string id, string[] includes = null)
        {
            // includes is passed through to the configuration service. A null configuration makes
            // the reads below throw NullReferenceException.
            var config = FileOrganizerConfigurations.GetItem(id, includes);
            var dto = new NotificationControlDTO()
            {
                 Id = config.Id,
                 Name = config.Name
            };
            dto.NotificationControlDetail = config.NotificationControlDetail;
            return dto;
        }

        /// <summary>
        /// Submits the changes to the service. This amounts to saving the entity to the database.
        /// </summary>
        /// <param name="model">The model to save.</param>
        /// <returns>
        /// The saved entity.
        /// </returns>
        public NotificationControlDTO Submit(NotificationControlDTO model)
        {
            using (FileOrganizerContext context = new FileOrganizerContext())
            {
                context.Configuration.LazyLoadingEnabled = true;
                context.Configuration.ProxyCreationEnabled = true;
                // A model Id that matches no configuration leaves entity null, and the assignment
                // below then throws before anything is saved.
                var entity = context.FileOrganizerConfigurations.Find(model.Id);
                var notification = model.NotificationControlDetail;
                // A detail with Id 0 is not attached, so linking it to the entity below makes
                // SaveChanges insert it. A non-zero Id is attached and marked Modified, so all of
                // its columns are written back. The model must carry a detail, or this line
                // throws.
                if (model.NotificationControlDetail.Id != 0)
                {
                    context.NotificationControlDetails.Attach(model.NotificationControlDetail);
                    context.Entry(notification).State = System.Data.Entity.EntityState.Modified;
                }

                entity.NotificationControlDetail = notification;
                // Audit must already be set on the stored entity. It is stamped with the local
                // time and the current user name.
                entity.Audit.UpdatedDate = DateTime.Now;
                entity.Audit.UpdatedBy = AuthenticationManager.CurrentUser;
                // One SaveChanges writes the detail, the configuration's link to it and the audit
                // fields together.
                context.SaveChanges();
            }

            // The incoming model is returned. Because its detail object is the one that was saved,
            // a newly inserted detail has its generated Id set on it.
            return model;
        }
    }
}
