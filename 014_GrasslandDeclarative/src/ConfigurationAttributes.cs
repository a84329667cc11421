using System;

namespace Grassland.Declarative
{
    /// <summary>
    /// Marks a class whose properties are configuration settings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GrasslandConfigurationsAttribute : Attribute { }

    /// <summary>
    /// The setting's default, written as JSON (e.g. "true", "400", "\"UNIT\"").
    /// </summary>
    public class DefaultConfigurationAttribute : Attribute
    {
        public DefaultConfigurationAttribute(string defaultValue)
        {
            this.DefaultValue = defaultValue;
        }

        public string DefaultValue { get; set; }
    }

    /// <summary>
    /// The setting is kept on this machine, not in the shared settings.
    /// </summary>
    public class LocalConfigurationAttribute : Attribute { }

    /// <summary>
    /// A change of the setting takes effect after a restart.
    /// </summary>
    public class ConfigurationRequireRestartAttribute : Attribute { }
}
