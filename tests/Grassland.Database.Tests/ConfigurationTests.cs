/*
 * Round-trips ConfigurationSetting rows through three separate ConfigurationContext instances, so
 * every read comes from the database rather than a context's cache. It first stores an integer
 * setting and a long XML list containing quotes and apostrophes. It then reads the long value back
 * unchanged, updates one row and removes the other in a single Save.
 */
using System.Linq;
using Grassland.Domain;
using Xunit;

namespace Grassland.Database.Tests
{
    [Collection("Database")]
    public class ConfigurationTests
    {
        [Fact]
        public void ConfigurationSettings_RoundTripThroughTheConfigurationContext()
        {
            // 27 characters × 500 repeats plus the 13-character List tags gives 13,513 characters,
            // all of which must come back unchanged.
            var longValue = "<List>" + string.Concat(Enumerable.Repeat("<Item>Shop's \"front\"</Item>", 500)) + "</List>";
            using (var context = new ConfigurationContext())
            {
                context.ConfigurationSettings.Add(new ConfigurationSetting { Name = "Columns", Type = "System.Int32", Value = "20" });
                context.ConfigurationSettings.Add(new ConfigurationSetting { Name = "Printers", Type = "System.Collections.Generic.List", Value = longValue });
                context.Save();
            }
            using (var context = new ConfigurationContext())
            {
                Assert.Equal(longValue, context.ConfigurationSettings.Single(s => s.Name == "Printers").Value);
                context.ConfigurationSettings.Single(s => s.Name == "Columns").Value = "50";
                context.ConfigurationSettings.Remove(context.ConfigurationSettings.Single(s => s.Name == "Printers"));
                context.Save();
            }
            using (var context = new ConfigurationContext())
                Assert.Equal(new[] { "Columns: 50" }, context.ConfigurationSettings.Where(s => s.Name == "Columns" || s.Name == "Printers").ToList().Select(s => s.ToString()));
        }
    }
}
