/*
 * Stores interest records tied to an entity, identified by entity name and Id. Each getter loads
 * the record with its attachments or its note in its own data context. SubmitCore links the
 * attachments to the interest. When an interest already exists for the same entity, it turns the
 * submission into an update of that record before handing the model to the base submit.
 */
namespace ObsaLin.Services
{
    using System;
    using System.Linq;
    using System.Web;

    using ObsaLin.Common;
    using Grassland.Enterprise.Domain;
    using Grassland.Foundation;
    using Microsoft.Practices.Unity;

    public class InterestEntityService : ObsaLinService<InterestEntity>, IInterestEntityService
    {
      protected override string entitySetName => "InterestEntities";


      public InterestEntity GetInterestWithAttachments(string entity, int entityId)
      {
        // SingleOrDefault returns null when the entity has no interest record and throws if more
        // than one matches.
        using (var dataContext = this.Container.Resolve<IGrasslandDataContext>(this.ContainerName))
        {
          return this.processCollection(dataContext).Where(interest => interest.EntityId == entityId && interest.EntityName == entity).Include("Attachments").SingleOrDefault();
        }
      }


      public InterestEntity GetInterestWithNote(string entity, int entityId)
      {
        using (var dataContext = this.Container.Resolve<IGrasslandDataContext>(this.ContainerName))
        {
          return this.processCollection(dataContext).Where(interest => interest.EntityId == entityId && interest.EntityName == entity).Include("Note").SingleOrDefault();
        }
      }

      protected override void SubmitCore(IGrasslandDataContext entities, InterestEntity model)
      {
        model.Attachments.ToList().ForEach(x =>
        {
          // The interest Id is copied here; when an existing match replaces it below, the
          // attachments are given that Id again.
          x.AttachmentEntityId = model.Id;
          // An Id of 0 marks a new attachment, which is also recorded on the interest's collection
          // so that it is inserted; any other Id is updated.
          if (x.Id == 0)
          {
            x.EntityHandler.MarkAsAdded();
            model.EntityHandler.RecordAdditionToCollectionProperties("Attachments", x);
          }
          else
          {
            x.EntityHandler.MarkAsModified();
          }
        });

        using (var dataContext = this.Container.Resolve<IGrasslandDataContext>(this.ContainerName))
        {
          // The lookup runs in its own context resolved from the container rather than in the
          // context passed in.
          var currentInterest = this.processCollection(dataContext).Where(interestEntity => interestEntity.EntityId == model.EntityId && interestEntity.EntityName == model.EntityName);

          if (currentInterest.Any())
          {
            // Adopting the existing Id and marking the model modified turns the submission into an
            // update of that record; Single throws if several match.
            model.Id = currentInterest.Single().Id;
            model.Attachments.ToList().ForEach(x => x.AttachmentEntityId = model.Id);
            model.EntityHandler.MarkAsModified();


            // Note state is set here only when an interest already exists for the entity.
            if (model.Note != null)
            {
              if (model.Note.Id != 0)
              {
                model.Note.EntityHandler.MarkAsModified();
              }
              else
              {
                model.Note.EntityHandler.MarkAsAdded();
              }
            }

          }
        }


        base.SubmitCore(entities, model);
      }
    }
}
