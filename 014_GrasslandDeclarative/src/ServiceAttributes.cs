using System;

namespace Grassland.Declarative
{
    /// <summary>
    /// Names the data context an entity is stored in.
    /// </summary>
    public class DataContextNameAttribute : Attribute
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The query model type a service answers queries with.
    /// </summary>
    public class ServiceQueryTypeAttribute : Attribute
    {
        public Type QueryType { get; set; }
    }

    /// <summary>
    /// Marks a class that holds authorization rules.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AuthorizationRulesAttribute : Attribute { }
}
