/*
 * Pairs a field name with an enable flag; both are plain settable properties.
 */
namespace Grassland.Foundation
{
    public class CustomFieldConfiguration
    {
        public bool Enable { get; set; }
        public string FieldName { get; set; }
    }
}
