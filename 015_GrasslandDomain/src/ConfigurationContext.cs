/*
 * Data context derived from GrasslandDataContext that exposes configuration settings.
 */
using System.Data.Entity;

namespace Grassland.Domain
{
    public class ConfigurationContext:GrasslandDataContext
    {
        public DbSet<ConfigurationSetting> ConfigurationSettings { get; set; }
    }
}
