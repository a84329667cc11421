/*
 * Builds an EntityLink for an entity: a documentable one gives its id, its document id, and a name
 * and type name read through DocumentHelper, while a standard entity gives its id, an identifier
 * from ItemIdentifierHelper and its full CLR type name.
 */
namespace Grassland.Services
{
    using Grassland.Declarative;
    using Grassland.Domain;

    public class EntityLinkCreator
    {
        /// <summary>
        /// Generate a entity link for an entity.
        /// </summary>
        public static EntityLink GenerateLink(object entity)
        {
            if (entity == null)
            {
                return new EntityLink();
            }

            EntityLink link = new EntityLink();

            // Checked first, so an object matching both kinds gets the document form.
            if (entity is GrasslandDocumentable)
            {
                var doc = entity as GrasslandDocumentable;

                link.LinkedId = doc.Id;

                link.ItemIdentifier = doc.DocumentId;

                link.Name = DocumentHelper.RetrieveDocumentName(entity);

                link.TypeName = DocumentHelper.RetrieveDocumentTypeName(entity);
            }
            else if (entity is GrasslandStandardEntity)
            {
                link.LinkedId = (entity as GrasslandStandardEntity).Id;

                link.ItemIdentifier = ItemIdentifierHelper.GetIdentifier(entity);

                link.TypeName = entity.GetType().FullName;
            }

            // An object of neither kind returns a link with no fields set, as null does.
            return link;
        }
    }
}
