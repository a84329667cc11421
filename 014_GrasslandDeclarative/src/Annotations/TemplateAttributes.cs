using System;

namespace Grassland.Foundation.Annotations
{
    /// <summary>
    /// The key of the custom editor (DynamicControlTemplateStore) a property is shown with.
    /// </summary>
    public class TemplateAttribute : Attribute
    {
        public string EditorKey { get; set; }
    }

    /// <summary>
    /// The lookup generated for the property accepts typed text.
    /// </summary>
    public class ManyAttribute : Attribute { }
}
