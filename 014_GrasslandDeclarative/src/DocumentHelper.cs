using System;
using System.Linq;

namespace Grassland.Declarative
{
    /// <summary>
    /// Reads the [Document] attribute of an entity type or of a document type enum value.
    /// </summary>
    public static class DocumentHelper
    {
        /// <summary>
        /// The attribute's Name, else the entity type's display name.
        /// </summary>
        public static string RetrieveDocumentName(object entity)
        {
            var type = entity.GetType();
            return documentOf(type)?.Name ?? type.GetDisplayName();
        }

        /// <summary>
        /// The attribute's DocumentTypeName, else the entity type's name.
        /// </summary>
        public static string RetrieveDocumentTypeName(object entity)
        {
            var type = entity.GetType();
            return documentOf(type)?.DocumentTypeName ?? type.Name;
        }

        /// <summary>
        /// The document id format of a document type enum value; null when it has no [Document].
        /// </summary>
        public static string GetFormat(this object documentType)
        {
            return documentOf(documentType)?.DocumentIdFormat;
        }

        /// <summary>
        /// The revision format of a document type enum value; null when it has no [Document].
        /// </summary>
        public static string GetRevisionFormat(this object documentType)
        {
            return documentOf(documentType)?.RevisionFormat;
        }

        private static DocumentAttribute documentOf(Type type)
        {
            return type.GetCustomAttributes(typeof(DocumentAttribute), true).OfType<DocumentAttribute>().FirstOrDefault();
        }

        private static DocumentAttribute documentOf(object enumValue)
        {
            var name = Enum.GetName(enumValue.GetType(), enumValue);
            var field = name == null ? null : enumValue.GetType().GetField(name);
            return field?.GetCustomAttributes(typeof(DocumentAttribute), false).OfType<DocumentAttribute>().FirstOrDefault();
        }
    }
}
