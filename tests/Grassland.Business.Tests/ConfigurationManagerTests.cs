/*
 * Checks how GrasslandConfigurationManager persists typed settings. Values set through
 * Set<Cfg>().Configure are written by Save under a dotted path such as Cfg.Inventory.Level, and a
 * fresh manager reads them back through Get. SettingStore keeps the rows, Machine supplies
 * IsClient and CurrentDataFolder, and Licence supplies features that win over stored values. Each
 * test builds managers over the same three objects, so a second manager sees only what the first
 * one actually saved. The LocalConfiguration, DefaultConfiguration and ConfigurationProperty
 * attributes exercise the local file, default values and bound properties.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Grassland.Business;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Xunit;

namespace Grassland.Business.Tests
{
    /// <summary>
    /// Root configuration type; its name and property path form the stored name, so Inventory.Level
    /// is kept as Cfg.Inventory.Level.
    /// </summary>
    public class Cfg { public Section Inventory { get; set; } }

    public class Section
    {
        public int Level { get; set; }
        /// <summary>
        /// On a client this value goes to the local.configuration file in CurrentDataFolder instead
        /// of the store; elsewhere it is stored like any other value.
        /// </summary>
        [LocalConfiguration] public string Printer { get; set; }
        /// <summary>
        /// The default is given in stored text form, with the quotes a string carries in the store
        /// (compare "P1" in the local test), so an unset Unit reads back as UNIT.
        /// </summary>
        [DefaultConfiguration("\"UNIT\"")] public string Unit { get; set; }
    }

    /// <summary>The shared store in memory: hands out copies, as a database would.</summary>
    public class SettingStore : IServiceBase<ConfigurationSetting>
    {
        /// <summary>
        /// Public so tests can seed and inspect rows directly; Submit, Delete, GetCollection and
        /// the indexer all work on this list.
        /// </summary>
        public List<ConfigurationSetting> Rows = new List<ConfigurationSetting>();
        /// <summary>
        /// A fresh object on every call, so changing a returned or submitted setting never touches
        /// a stored row.
        /// </summary>
        static ConfigurationSetting Copy(ConfigurationSetting x) => new ConfigurationSetting { Id = x.Id, Name = x.Name, Value = x.Value, Type = x.Type };
        /// <summary>
        /// Null when no row has the name; SingleOrDefault throws if two rows share one.
        /// </summary>
        public string this[string name] => Rows.SingleOrDefault(x => x.Name == name)?.Value;
        public IEnumerable<ConfigurationSetting> GetCollection(string query = null, string[] includes = null) => Rows.Select(Copy).ToList();
        public ConfigurationSetting Submit(ConfigurationSetting model)
        {
            // Id 0 means new and gets Rows.Count + 1, so the first row gets 1; any other Id
            // replaces the row with that Id.
            if (model.Id == 0) model.Id = Rows.Count + 1; else Rows.RemoveAll(x => x.Id == model.Id);
            Rows.Add(Copy(model));
            return Copy(model);
        }
        public void Delete(ConfigurationSetting item) => Rows.RemoveAll(x => x.Id == item.Id);
        public ConfigurationSetting GetItemById(int? id, string[] includes = null) => throw new NotSupportedException();
        public ConfigurationSetting GetItem(string id, string[] includes = null) => throw new NotSupportedException();
        public IResultSet<ConfigurationSetting> Query(QueryModel query) => throw new NotSupportedException();
    }

    public class Machine : ILocalSettingsManager
    {
        public double WinLeft { get; set; } public double WinTop { get; set; } public double WinHeight { get; set; }
        public double WinWidth { get; set; } public int WinState { get; set; } public bool KeepLogIn { get; set; }
        public string User { get; set; } public string Password { get; set; } public string ServerAddress { get; set; }
        public string Title { get; set; } public bool IsClient { get; set; } public bool IsServer { get; set; }
        public bool IsHideWhenMinimized { get; set; } public bool IsStandalone { get; set; } public bool IsSingleUser { get; set; }
        public bool NoAuthentication { get; set; } public bool ShowOnlineResource { get; set; } public string DataDirectoryPath { get; set; }
        public string Email { get; set; } public string CompanyName { get; set; } public string ProductCode { get; set; }
        public DateTime StartDate { get; set; } public string CurrentDataFolder { get; set; }
        /// <summary>
        /// Save and Reset do nothing: tests set IsClient and CurrentDataFolder directly, and
        /// nothing leaves memory.
        /// </summary>
        public void Save() { }
        public void Reset() { }
    }

    public class Licence : ILicenseManager
    {
        public Dictionary<string, string> Features = new Dictionary<string, string>();
        public bool Rechecking => false;
        public void Validate() { }
        public LicenseValidationResult CheckLicense(bool reload = false) => new LicenseValidationResult();
        /// <summary>
        /// Unknown keys give null; tests add entries keyed by the setting's full path.
        /// </summary>
        public string GetFeatures(string key) => Features.TryGetValue(key, out var v) ? v : null;
    }

    public class WindowConfigurationManager : GrasslandConfigurationManager
    {
        /// <summary>
        /// Builds the base manager over the given store with a fresh Machine and Licence, so
        /// IsClient is false and no features apply.
        /// </summary>
        public WindowConfigurationManager(SettingStore store) : base(store, new ExceptionManager(), new Machine(), new Licence()) { }
        /// <summary>
        /// Bound to the setting WinLeft; with nothing stored it reads 100.0, and Save writes its
        /// current value.
        /// </summary>
        [ConfigurationProperty("WinLeft", DefaultValue = 100.0)]
        public double WinLeft { get; set; }
    }

    public class ConfigurationManagerTests
    {
        readonly SettingStore store = new SettingStore();
        /// <summary>
        /// A unique temp folder per test: xUnit builds a new instance for every test, so local
        /// files never carry over between tests.
        /// </summary>
        readonly Machine machine = new Machine { CurrentDataFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) };
        readonly Licence licence = new Licence();

        public ConfigurationManagerTests() { Directory.CreateDirectory(machine.CurrentDataFolder); }

        /// <summary>
        /// Each call gives a new manager over the shared store, machine and licence, so reading
        /// through it shows what was saved, not what an earlier manager held.
        /// </summary>
        GrasslandConfigurationManager New() => new GrasslandConfigurationManager(store, new ExceptionManager(), machine, licence);

        [Fact]
        public void Configured_value_is_saved_under_its_path_and_read_back_by_a_new_manager()
        {
            var manager = New();
            manager.Set<Cfg>().Configure(x => x.Inventory.Level, 7);
            manager.Save();

            Assert.Equal("7", store["Cfg.Inventory.Level"]);
            Assert.Equal(7, New().Set<Cfg>().Get(x => x.Inventory.Level));
            // Unit was never configured, so this value comes from its DefaultConfiguration.
            Assert.Equal("UNIT", New().Set<Cfg>().Get(x => x.Inventory.Unit));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Local_value_goes_to_the_local_file_on_a_client_and_to_the_store_elsewhere(bool isClient)
        {
            machine.IsClient = isClient;
            var manager = New();
            manager.Set<Cfg>().Configure(x => x.Inventory.Printer, "P1");
            manager.Set<Cfg>().Configure(x => x.Inventory.Level, 3);
            manager.Save();

            Assert.Equal("3", store["Cfg.Inventory.Level"]);
            // On a client the printer never reaches the store, so the indexer gives null;
            // otherwise it is stored in its quoted form.
            Assert.Equal(isClient ? null : "\"P1\"", store["Cfg.Inventory.Printer"]);
            Assert.Equal(isClient, File.Exists(Path.Combine(machine.CurrentDataFolder, "local.configuration")));
            // Either way a new manager finds the value, from the local file or from the store.
            Assert.Equal("P1", New().Set<Cfg>().Get(x => x.Inventory.Printer));
        }

        [Fact]
        public void Empty_value_without_default_removes_the_stored_setting()
        {
            store.Submit(new ConfigurationSetting { Name = "Cfg.Inventory.Level", Value = "7" });
            var manager = New();
            // 0 is the int default and Level has no DefaultConfiguration, so saving removes the
            // row instead of writing "0".
            manager.Set<Cfg>().Configure(x => x.Inventory.Level, 0);
            manager.Save();

            Assert.Empty(store.Rows);
        }

        [Fact]
        public void Licence_feature_replaces_the_stored_value()
        {
            store.Submit(new ConfigurationSetting { Name = "Cfg.Inventory.Level", Value = "7" });
            // The feature key is the same path as the stored row; its "2" wins over the stored
            // "7".
            licence.Features["Cfg.Inventory.Level"] = "2";

            Assert.Equal(2, New().Set<Cfg>().Get(x => x.Inventory.Level));
        }

        [Fact]
        public void Property_takes_its_ConfigurationProperty_default_and_keeps_a_saved_value()
        {
            var manager = new WindowConfigurationManager(store);
            Assert.Equal(100.0, manager.WinLeft);

            manager.WinLeft = 120;
            manager.Save();

            // A new manager over the same store reads the saved 120 instead of the default.
            Assert.Equal(120.0, new WindowConfigurationManager(store).WinLeft);
        }
    }
}
