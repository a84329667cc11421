/*
 * Supplies in-memory versions of the shell's machine settings, stored configuration settings and
 * security guard, plus sample types that a module would contribute. Machine counts its Save calls
 * and can point its data folders at a fresh temp folder, so licence and settings tests never share
 * files. SettingStore keeps settings in a list that Submit appends to and that GetCollection
 * copies out. Guard grants only the rule names added to Granted and records each ResetPassword
 * call. ShelfRules, ShelfSettings and ShelfModule carry the attributes or interface that the shell
 * scans for, so the shell tests can see them appear in the role editor, the settings tree and the
 * module catalog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Grassland.Declarative;
using Grassland.Domain;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Prism.Modularity;

namespace Grassland.Tests
{
    /// <summary>This machine's settings, in memory.</summary>
    public class Machine : ILocalSettingsManager
    {
        public double WinLeft { get; set; } public double WinTop { get; set; } public double WinHeight { get; set; }
        public double WinWidth { get; set; } public int WinState { get; set; } public bool KeepLogIn { get; set; }
        public string User { get; set; } public string Password { get; set; } public string ServerAddress { get; set; }
        public string Title { get; set; } public bool IsClient { get; set; } public bool IsServer { get; set; }
        public bool IsHideWhenMinimized { get; set; } public bool IsStandalone { get; set; } public bool IsSingleUser { get; set; }
        public bool NoAuthentication { get; set; } public bool ShowOnlineResource { get; set; } public string DataDirectoryPath { get; set; }
        /// <summary>
        /// ProductCode starts with a fixed value, so code that reads it gets a non-empty code
        /// without the test setting one.
        /// </summary>
        public string Email { get; set; } public string CompanyName { get; set; } public string ProductCode { get; set; } = "CRMInvoice";
        public DateTime StartDate { get; set; } public string CurrentDataFolder { get; set; }
        /// <summary>
        /// Counted so tests can assert how many times settings were persisted, for example one save
        /// when the trial starts.
        /// </summary>
        public int Saved { get; private set; }
        public void Save() { Saved++; }
        public void Reset() { }

        public static Machine InNewFolder()
        {
            // A GUID in the folder name makes each call's folder unique, so a licence file or
            // settings export written by one test is never seen by another.
            var folder = Path.Combine(Path.GetTempPath(), "grassland-shell-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Both data paths point at the same folder; it is where the licence test writes
            // license.lic and the settings tests write the export file.
            return new Machine { CurrentDataFolder = folder, DataDirectoryPath = folder };
        }
    }

    /// <summary>The stored settings, in memory (the service registry finds it beside the program).</summary>
    public class SettingStore : IServiceBase<ConfigurationSetting>
    {
        public readonly List<ConfigurationSetting> Items = new List<ConfigurationSetting>();
        /// <summary>
        /// Returns a copy, so a caller that iterates while Submit or Delete changes Items does not
        /// get a collection-modified error.
        /// </summary>
        public IEnumerable<ConfigurationSetting> GetCollection(string query = null, params string[] includes) => Items.ToList();
        public void Delete(ConfigurationSetting item) => Items.Remove(item);
        public ConfigurationSetting GetItemById(int? id, params string[] includes) => throw new NotSupportedException();
        public ConfigurationSetting GetItem(string id, params string[] includes) => throw new NotSupportedException();
        /// <summary>
        /// Always appends, even when a setting with the same name is already present, so a second
        /// Submit of that name leaves two entries.
        /// </summary>
        public ConfigurationSetting Submit(ConfigurationSetting model) { Items.Add(model); return model; }
        public IResultSet<ConfigurationSetting> Query(QueryModel query) => throw new NotSupportedException();
    }

    /// <summary>A guard that grants the rules it is given and records the passwords it resets.</summary>
    public class Guard : IGrasslandSecurityGuard
    {
        public readonly HashSet<string> Granted = new HashSet<string>();
        public readonly List<string> Resets = new List<string>();
        /// <summary>
        /// Only exact rule names added to Granted pass; a fresh guard authorizes nothing.
        /// </summary>
        public bool Authorized(string rule) => Granted.Contains(rule);
        public void ResetPassword(string username) => Resets.Add(username);
        public void AddUserToRole(string username, string[] roles) => throw new NotSupportedException();
        public bool Authenticate(string username, string password) => throw new NotSupportedException();
        public void ChangePassword(string username, string oldPassword, string newPassword) => throw new NotSupportedException();
        public bool CreateUser(string username, string password, string email = null) => throw new NotSupportedException();
        public string CurrentUser => "tester";
        public void Logout() => throw new NotSupportedException();
        public void UnblockUser(string username) => throw new NotSupportedException();
        /// <summary>
        /// The empty accessors drop every handler, so these events never reach a subscriber.
        /// </summary>
        public event Action UserChanged { add { } remove { } }
        public event Action UserLogOff { add { } remove { } }
        public event Action UserLogOn { add { } remove { } }
        public IPrincipal UserPrincipal { get; set; }
        public bool ValidateUser(string username, string password) => throw new NotSupportedException();
        public string Password { get; set; }
        /// <summary>
        /// Every user gets an empty role list.
        /// </summary>
        public string[] GetRoles(string username) => new string[0];
    }

    /// <summary>Rules a module would add to the role editor.</summary>
    [AuthorizationRules]
    public class ShelfRules
    {
        /// <summary>
        /// The nested property becomes the branch ShelfRules.Shelf, whose two bool properties are
        /// its rules, as the role editor test expects.
        /// </summary>
        public ShelfAreaRules Shelf { get; set; }
    }

    public class ShelfAreaRules
    {
        public bool View { get; set; }
        public bool Stock { get; set; }
    }

    /// <summary>Settings a module would add to the settings screen.</summary>
    [GrasslandConfigurations]
    public class ShelfSettings
    {
        /// <summary>
        /// The settings test expects 25 as PageSize when nothing is stored.
        /// </summary>
        [DefaultConfiguration("25")]
        public int PageSize { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// A nested class becomes a child node, here ShelfSettings.Mail.Port, in the settings tree.
        /// </summary>
        public ShelfMail Mail { get; set; }
    }

    public class ShelfMail
    {
        public int Port { get; set; }
    }

    /// <summary>A module a part would bring in its assembly.</summary>
    public class ShelfModule : IModule
    {
        /// <summary>
        /// Empty; the catalog test copies this assembly into the Modules folder and only checks
        /// that this module is listed.
        /// </summary>
        public void Initialize() { }
    }
}
