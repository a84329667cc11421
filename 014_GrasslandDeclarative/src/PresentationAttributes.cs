using System;

namespace Grassland.Declarative
{
    /// <summary>
    /// Places a view in the side bar / menu bar; with a Domain its header and icon come from the
    /// domain type's Document or UIPresentation attribute.
    /// </summary>
    public class SideBarAttribute : Attribute
    {
        public Type Domain { get; set; }

        public string Header { get; set; }

        public string Icon { get; set; }

        public string Color { get; set; }

        public string Logo { get; set; }

        public int SortOrder { get; set; }
    }

    /// <summary>
    /// Document metadata of an entity type or of a document type enum value.
    /// </summary>
    public class DocumentAttribute : Attribute
    {
        public string ShortName { get; set; }

        public string Color { get; set; }

        public string Name { get; set; }

        public string DocumentTypeName { get; set; }

        public string DocumentIdFormat { get; set; }

        public string RevisionFormat { get; set; }
    }

    /// <summary>
    /// Short name and colour a type is drawn with (icons, contextual tabs).
    /// </summary>
    public class UIPresentationAttribute : Attribute
    {
        public string ShortName { get; set; }

        public string Color { get; set; }
    }

    /// <summary>
    /// The binding shown for a link property instead of the linked item's identifier.
    /// </summary>
    public class DisplayLinkAttribute : Attribute
    {
        public string LinkDisplayBinding { get; set; }
    }

    /// <summary>
    /// The property that names an item to the user (see ItemIdentifierHelper).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ItemIdentifierAttribute : Attribute { }

    /// <summary>
    /// Views and bindings of the auto-complete editor generated for a property.
    /// </summary>
    public class AutoCompleteAttribute : Attribute
    {
        public Type CreateView { get; set; }

        public Type DetailView { get; set; }

        public Type EditView { get; set; }

        public Type ListView { get; set; }

        public string DisplayBinding { get; set; }

        public string TextBinding { get; set; }
    }
}
