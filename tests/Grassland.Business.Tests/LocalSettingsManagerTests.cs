/*
 * Exercises the real GrasslandLocalSettingsManager against the user settings store. Saved values
 * are read back by a separately created settings object. A changed data directory becomes
 * CurrentDataFolder only for an instance created afterwards.
 */
using System;
using System.Configuration;
using System.IO;
using Xunit;

namespace Grassland.Business.Tests
{
    public class LocalSettingsManagerTests
    {
        [Fact]
        public void Saved_settings_are_kept_and_a_new_data_folder_applies_on_the_next_start()
        {
            var settings = new GrasslandLocalSettingsManager();
            try
            {
                var folder = Path.Combine(Path.GetTempPath(), "grassland-data-" + Guid.NewGuid().ToString("N"));
                settings.DataDirectoryPath = folder;
                settings.StartDate = new DateTime(2024, 5, 1);
                settings.Save();

                // A fresh settings object reads what was written to the user settings store.
                var stored = (ApplicationSettingsBase)Activator.CreateInstance(typeof(GrasslandLocalSettingsManager).Assembly.GetType("ObsaLin.Properties.Settings"));
                Assert.Equal(folder, stored["DataDirectoryPath"]);
                Assert.Equal(new DateTime(2024, 5, 1), stored["StartDate"]);
                // The instance that saved keeps its current folder; the new path does not apply
                // while it lives.
                Assert.NotEqual(folder, settings.CurrentDataFolder);
                Assert.Equal(folder, new GrasslandLocalSettingsManager().CurrentDataFolder);
            }
            finally
            {
                // Reset puts the user settings back to their defaults, so the run leaves no data
                // folder or start date behind even when an assertion fails.
                settings.Reset();
            }
            // After Reset the same object reads the defaults again, and StartDate's default is
            // DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, settings.StartDate);
        }
    }
}
