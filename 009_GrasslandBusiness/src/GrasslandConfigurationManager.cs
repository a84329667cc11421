/*
 * Keeps named configuration values for the application, backed by a settings service and, on
 * client machines, by a local.configuration JSON file in the current data folder. Construction
 * loads every stored setting into an in-memory list, fills this type's public settable properties
 * from that list, then applies the local file over it. Get reads through a property bag cache,
 * which falls back to the stored list and license features. Configure writes into that bag and
 * flags the stored entry as modified. Save later pushes properties and flagged or new bag entries
 * to the service, and merges client-local entries into the file, while ConfigurationSet<T> turns
 * member expressions into dotted names for the same Get and Configure calls.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;

using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;

using Grassland.Foundation;
using Grassland.Domain;
using Newtonsoft.Json;
using System.Data;
using System.Configuration;
namespace Grassland.Business
{
    public class GrasslandConfigurationManager : IConfigurationManager
    {
        private ILocalSettingsManager localSettingsManager;
        private IServiceBase<ConfigurationSetting> ConfigurationSettings;
        private ExceptionManager ExceptionManager;
        private ILicenseManager LicenseManager;
        /// <summary>
        /// Typed values keyed by configuration name, used both as the read cache for Get and as the
        /// set of entries Save walks; HasDefault in each entry decides whether an empty value is
        /// written or deleted on save.
        /// </summary>
        private ConcurrentDictionary<string, ValueSet> propertyBag = new ConcurrentDictionary<string, ValueSet>();
        /// <summary>
        /// On client machines, the values configured with local set; Save writes these to
        /// local.configuration and leaves them out of the service write.
        /// </summary>
        private ConcurrentDictionary<string, ValueSet> localPropertyBag = new ConcurrentDictionary<string, ValueSet>();
        /// <summary>
        /// In-memory copy of the stored settings; every lookup takes the last entry with a given
        /// name, so a later duplicate wins.
        /// </summary>
        private List<SettingsModification> configurationSettings = new List<SettingsModification>();
        /// <summary>
        /// Entry shape of the local.configuration file; Set carries JsonIgnore, so only Name and
        /// Value are written.
        /// </summary>
        public class ConfigurationExportModel {
            public string Name { get; set; }
            public string Value { get; set; }
            [JsonIgnore]
            public bool Set { get; set; }
        }
        public GrasslandConfigurationManager(IServiceBase<ConfigurationSetting> configurationSettings, ExceptionManager exceptionManager, ILocalSettingsManager localSettingsManager, ILicenseManager licenseManager)
        {
            Logger.Write("Constructing Configuration Manager","Performance");
            this.localSettingsManager = localSettingsManager;
            this.ConfigurationSettings = configurationSettings;
            this.ExceptionManager = exceptionManager;
            this.LicenseManager = licenseManager;
            
            // initialize runs after the fields are assigned because it calls the settings service
            // and the local settings manager.
            this.initialize();
        }

        private void initialize()
        {
            Logger.Write("Start Configuration Manager initialize...", "Performance");
            // Each stored setting starts with IsModified false; Configure later flags entries so
            // Save knows which existing names to rewrite.
            this.configurationSettings = ConfigurationSettings.GetCollection().Select(x => new SettingsModification { Setting = x }).ToList();
            
            Logger.Write("Configurations fetched", "Performance");
            // GetType() gives the runtime type, so properties declared on a derived type are
            // included, but only those with a public setter.
            foreach (var propInfo in this.GetType().GetProperties().Where(x => x.CanWrite && x.GetSetMethod(true).IsPublic))
            {
                this.SetProperty(propInfo);
                
            }

           // This runs after the properties are filled, so those properties keep the service
           // values; the overlay changes only the in-memory list.
           if(localSettingsManager.IsClient)
            {
                var path = localSettingsManager.CurrentDataFolder;
                if(File.Exists(Path.Combine(path, "local.configuration") ))
                {
                    var localSetting = JsonConvert.DeserializeObject<List<ConfigurationExportModel>>(File.ReadAllText(Path.Combine(path, "local.configuration")));
                  localSetting.ForEach(config =>
                  {
                      // A known name has its last entry's value replaced; an unknown name is
                      // appended as a new setting that the service has not stored.
                      if(this.configurationSettings.Any(x => x.Setting.Name == config.Name))
                      {
                          this.configurationSettings.Last(x => x.Setting.Name == config.Name).Setting.Value = config.Value;
                         
                      }else
                      {
                          this.configurationSettings.Add(new SettingsModification { Setting = new ConfigurationSetting {Name = config.Name , Value = config.Value  } }  );
                      }
                  });

                }
            }
            Logger.Write("Finished Configuration Manager initialize", "Performance");
        }

        /// <summary>
        /// Writes in three passes: public properties through SaveProperty, then property bag
        /// entries not marked local to the service, then, on clients, local entries into
        /// local.configuration.
        /// </summary>
        public void Save()
        {
            // Snapshot of the service state taken before any writes, used to skip bag entries
            // whose serialized value has not changed.
            var oldCollection = this.ConfigurationSettings.GetCollection();

            foreach (var propInfo in this.GetType().GetProperties().Where(x => x.CanWrite && x.GetSetMethod(true).IsPublic))
            {
                this.SaveProperty(propInfo);
            }


            propertyBag.Where(x => !localPropertyBag.ContainsKey(x.Key)).ToList()
                .ForEach(x => {

                    // validSavingConfiguration is false only for an empty or default value with no
                    // declared default; such an entry deletes the stored setting instead of
                    // writing it.
                    if (validSavingConfiguration(x.Value))
                    {
                        // Phase 1. Retrieve configuration or create new one and fill in the name with key of propertyBag
                        ConfigurationSetting config = null;
                        // An existing name is rewritten only if an entry for it was flagged by
                        // Configure, otherwise config stays null and nothing is written. Example:
                        // a value read by Get but never configured sits in the bag unflagged and
                        // is skipped.
                        if (configurationSettings.Any(y => y.Setting.Name == x.Key))
                        {
                            var old = configurationSettings.LastOrDefault(y => y.Setting.Name == x.Key && y.IsModified);

                            if (old != null)
                            {
                                config = old.Setting;
                            }
                        }
                        else 
                        {
                            // A name not yet stored gets a new setting, so values from Configure,
                            // or a JSON default cached by Get, reach the service on the first
                            // save.
                            config = new ConfigurationSetting { Name = x.Key };
                        }



                        if (config != null && propertyBag[x.Key] != null)
                        {

                            config.Value = JsonConvert.SerializeObject(propertyBag[x.Key].Value);

                            var oldValue = oldCollection.LastOrDefault(y => y.Name == x.Key);

                            // An equal serialized value in the snapshot means no submit and no
                            // change to the list.
                            if (oldValue != null && oldValue.Value == config.Value)
                            {

                            }
                            else
                            {
                                // Type records the short runtime type name; a null value keeps
                                // whatever Type the setting already had.
                                config.Type = propertyBag[x.Key].Value != null ? propertyBag[x.Key].Value.GetType().Name : config.Type;
                                var submittedConfig = this.ConfigurationSettings.Submit(config);

                                // All entries for the name are replaced by the one the service
                                // returned, which also resets IsModified to false.
                                if (configurationSettings.Any(y => y.Setting.Name == x.Key))
                                {
                                    configurationSettings.RemoveAll(y => y.Setting.Name == x.Key);
                                }
                                this.configurationSettings.Add(new SettingsModification { Setting = submittedConfig });


                            }
                        }
                    }
                    else
                    {
                        // The last stored entry is deleted from the service and every list entry
                        // with that name is removed; a name never stored is ignored.
                        var setting = this.configurationSettings.LastOrDefault(y => y.Setting.Name == x.Key);

                        if (setting != null)
                        {
                            this.ConfigurationSettings.Delete(setting.Setting);
                            this.configurationSettings.RemoveAll(y => y.Setting.Name == x.Key);
                        }
                    }
                    return;

                });


            // Example: Configure("A", 5, local: true) on a client puts A in both bags, so it was
            // skipped above and is written here with Value "5".
            if (this.localSettingsManager.IsClient)
            {
                var path = localSettingsManager.CurrentDataFolder;
                var locals = localPropertyBag.Select(x => new ConfigurationExportModel {
                    Name = x.Key,
                    Value = JsonConvert.SerializeObject(x.Value.Value, x.Value.Value != null ? x.Value.Value.GetType() : null, new JsonSerializerSettings())
                });

                // The file is read and rewritten only when there is at least one local entry.
                if(locals.Count() > 0)
                {
                    List<ConfigurationExportModel> result = new List<ConfigurationExportModel>();
                    // Existing file entries are read first and merged, so names stored locally in
                    // earlier runs are kept.
                    if(File.Exists(Path.Combine(path, "local.configuration")))
                    {
                        result = JsonConvert.DeserializeObject<List<ConfigurationExportModel>>(File.ReadAllText(Path.Combine(path, "local.configuration")));
                    }

                    locals.ToList().ForEach(x => {

                        if(result.Any(y => y.Name == x.Name))
                        {
                            result.Last(y => y.Name == x.Name).Value = x.Value;
                        }else
                        {
                            result.Add(x);
                        }
                        
                    });

                    // The whole merged list is written back, replacing the file's contents.
                    File.WriteAllText(Path.Combine(path, "local.configuration"),  JsonConvert.SerializeObject(result));
                }

            }
        }

        /// <summary>
        /// Writes one public property to the service when its serialized value differs from the
        /// stored one. A null property value is skipped, and exceptions are handled by Enterprise
        /// Library under the GrasslandPolicy policy.
        /// </summary>
        private void SaveProperty(PropertyInfo propInfo)
        {
            this.ExceptionManager.Process(() =>
            {
                var inst = propInfo.GetValue(this);
                if (inst != null)
                {

                    var str = JsonConvert.SerializeObject(inst, inst.GetType(), new JsonSerializerSettings());


                    var config = this.configurationSettings.LastOrDefault(x => x.Setting.Name == propInfo.Name);
                   
                    if (config == null)
                    {
                        // A new setting stores Type as the property's full type name, whereas Save
                        // stores the short runtime name.
                        var newConfig = this.ConfigurationSettings.Submit(new ConfigurationSetting { Name = propInfo.Name, Type = propInfo.PropertyType.ToString(), Value = str });
                        this.configurationSettings.Add(new SettingsModification { Setting = newConfig });
                    }
                    else
                    {
                        // Comparing serialized strings avoids a submit when the value has not
                        // changed.
                        if (config.Setting.Value != str)
                        {
                            config.Setting.Value = str;
                            this.ConfigurationSettings.Submit(config.Setting);
                        }
                    }
                }
                


            }, "GrasslandPolicy");


        }

        /// <summary>
        /// Fills one property at construction from the stored setting when one exists, otherwise
        /// from a ConfigurationPropertyAttribute default; with neither, the property keeps its
        /// initial value.
        /// </summary>
        private void SetProperty(PropertyInfo propInfo) {
            var setting = this.configurationSettings.LastOrDefault(x => x.Setting.Name == propInfo.Name);

            if (setting == null)
            {
                var attr = AttributeRetriever.GetAttribute<ConfigurationPropertyAttribute>(this, propInfo);
                if (attr != null)
                {
                    propInfo.SetValue(this, attr.DefaultValue);
                    return;
                }
            }
            else
            {
                // @get also caches the value in the property bag under the property's name.
                var value = this.@get(propInfo.PropertyType, propInfo.Name);
                propInfo.SetValue(this, value);
            }
        }

        public T Get<T>(string configurationName) {
            return this.Get<T>(configurationName, null);
        }

        /// <summary>
        /// Looks in the property bag first, then the last stored entry, then the JSON default. A
        /// non-empty license features string for the same name replaces the stored value before
        /// deserializing. Whatever is resolved is cached, so later calls return it from the bag
        /// even after the list changes.
        /// </summary>
        public T Get<T>(string configurationName, string defaultValue = null)
        {
            
            if (this.propertyBag.ContainsKey(configurationName)) {
                // The cast is checked only at run time; a cached value of another type throws
                // InvalidCastException.
                return (T) this.propertyBag[configurationName].Value;
            }
            else if(this.configurationSettings.Any(x => x.Setting.Name == configurationName))
            {
                var features = LicenseManager.GetFeatures(configurationName);
                var value = this.configurationSettings.Last(x => x.Setting.Name == configurationName).Setting.Value;

                if(!string.IsNullOrEmpty(features))
                {
                    value = features;
                }
               
                T typedValue = JsonConvert.DeserializeObject<T>(value);
                if(!this.propertyBag.ToList().Any(x => x.Key == configurationName))
                    {
                    // HasDefault records only whether a default string was passed; it lets Save
                    // keep an empty value for this name.
                    this.propertyBag.GetOrAdd(configurationName,new ValueSet { Value = typedValue,  HasDefault = !string.IsNullOrEmpty(defaultValue) });
                }
                return typedValue;
            }else
            {
                if (defaultValue != null)
                {
                    // defaultValue is parsed as JSON: "5" gives 5 for int, and a string default
                    // must itself be quoted JSON such as "\"abc\"".
                    T typedValue = JsonConvert.DeserializeObject<T>(defaultValue);
                    if (!this.propertyBag.ToList().Any(x => x.Key == configurationName))
                    {
                        this.propertyBag.GetOrAdd(configurationName, new ValueSet { Value = typedValue, HasDefault = true });
                    }

                    return typedValue;
                }
                return default(T);
            }
        }

        /// <summary>
        /// Follows the same order as Get&lt;T&gt; but without license features, caching or a JSON
        /// default; on a miss it returns zero for value types and null otherwise.
        /// </summary>
        public object Get(Type type, string configurationName) {
            if (this.propertyBag.ContainsKey(configurationName))
            {
                return this.propertyBag[configurationName].Value;
            }
            else if(this.configurationSettings.Any(x => x.Setting.Name == configurationName))
            {
                return JsonConvert.DeserializeObject(this.configurationSettings.Last(x => x.Setting.Name == configurationName).Setting.Value, type);
            }
            return this.getDefault(type);
        }

        /// <summary>
        /// Used by SetProperty. A cached entry short-circuits the lookup: it is returned only if
        /// the entry's own type equals type, otherwise the type's default comes back without
        /// reading the stored list.
        /// </summary>
        private object @get(Type type, string configurationName)
        {

            if (this.propertyBag.ContainsKey(configurationName))
            {
                if(this.propertyBag[configurationName].GetType() == type)
                {
                    return this.propertyBag[configurationName];
                }

            }
            else if (this.configurationSettings.Any(x => x.Setting.Name == configurationName))
            {
                // Stored values are deserialized to the requested type and cached without
                // HasDefault.
                var value = JsonConvert.DeserializeObject(this.configurationSettings.Last(x => x.Setting.Name == configurationName).Setting.Value, type);
                this.propertyBag.GetOrAdd(configurationName, new ValueSet { Value = value });
                return value;
            }
            return this.getDefault(type);
        }

        private object getDefault(Type type)
        {
            // Activator.CreateInstance on a value type yields its zero value, e.g. 0 for int or
            // false for bool.
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Each call returns a new wrapper holding only this manager.
        /// </summary>
        public IConfigurationSet<T> Set<T>() {
            return new ConfigurationSet<T>(this);
        }

        /// <summary>
        /// Returns false only when the value is its type's zero, null or an empty string and no
        /// default was declared. Example: 0 with HasDefault false gives false, 0 with HasDefault
        /// true gives true, and 3 gives true.
        /// </summary>
        private static bool validSavingConfiguration(ValueSet valueSet)
        {
            bool isValidConfig = false;
            if(valueSet.Value is ValueType)
            {
                // A fresh instance of the boxed value's own type is the zero value it is compared
                // against.
                var obj = Activator.CreateInstance(valueSet.Value.GetType());
                isValidConfig = obj.Equals(valueSet.Value);

            }else if(valueSet.Value != null && valueSet.Value is string)
            {
                isValidConfig = string.IsNullOrEmpty(valueSet.Value.ToString());

            }else
            {
                isValidConfig = valueSet.Value == null;
                
            }

            if(!valueSet.HasDefault)
            {
              if(isValidConfig)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Stores the value in the bag, replacing any earlier entry, and flags the last stored
        /// entry so Save rewrites it. On a client, local also records the value for the file.
        /// Elsewhere the local flag has no effect, so the value goes to the service.
        /// </summary>
        public void Configure<T>(string configurationName, T value, bool local = false, bool hasDefault = false)
        {
            if(this.propertyBag.ContainsKey(configurationName))
            {
                this.propertyBag[configurationName] = new ValueSet { Value = value, HasDefault = hasDefault};

            }
            else
            {
                this.propertyBag.GetOrAdd(configurationName, new ValueSet { Value = value, HasDefault = hasDefault } );
            }

            if (this.configurationSettings.Any(x => x.Setting.Name == configurationName))
            {
                this.configurationSettings.Last(x => x.Setting.Name == configurationName).IsModified = true;
            }

            if (this.localSettingsManager.IsClient)
            {
                if (local)
                {
                    if (this.localPropertyBag.ContainsKey(configurationName))
                    {
                        // The local bag keeps only the value; HasDefault is not carried over.
                        this.localPropertyBag[configurationName] = new ValueSet { Value = value};

                    }
                    else
                    {
                        this.localPropertyBag.GetOrAdd(configurationName, new ValueSet { Value = value });
                    }
                }
            }
        }

        public void Configure<T>(string configurationName, T value, bool local = false)
        {
            this.Configure(configurationName, value, local: local, hasDefault: false);
        }
    }

    /// <summary>
    /// A cached value plus whether a default was declared; HasDefault is excluded from JSON and is
    /// read by the validity check in Save.
    /// </summary>
    public class ValueSet
    {
        public ValueSet()
        {

        }
        public object Value { get; set; }
        [JsonIgnore]
        public bool HasDefault { get; set; }
    }

    /// <summary>
    /// Pairs a stored setting with the flag that Configure sets and Save checks before rewriting an
    /// existing name.
    /// </summary>
    public class SettingsModification
    {
        public ConfigurationSetting Setting { get; set; }
        public bool IsModified { get; set; }
    }

    public class ConfigurationSet<T> : IConfigurationSet<T>
    {
        private GrasslandConfigurationManager manager;
        public ConfigurationSet(GrasslandConfigurationManager configurationManager)
        {
            this.manager = configurationManager;
        }
        /// <summary>
        /// A LocalConfigurationAttribute on the member sends the value to the local file on
        /// clients. A non-empty DefaultConfigurationAttribute marks the value as having a default,
        /// so an empty value is still saved.
        /// </summary>
        public void Configure<T1>(Expression<Func<T, T1>> configurationExpression, T1 value)
        {
            var configuration = retrieve(configurationExpression);
            var configurationName = configuration.Item1;
            var defaultConfiguration = configuration.Item2.OfType<Grassland.Declarative.DefaultConfigurationAttribute>().FirstOrDefault();
            string defaultValue = null;
            if (defaultConfiguration != null)
            {
                defaultValue = defaultConfiguration.DefaultValue;
            }
            this.manager.Configure<T1>(configurationName, value, configuration.Item2.Any(x => x is Declarative.LocalConfigurationAttribute), !string.IsNullOrEmpty(defaultValue));
        }

        /// <summary>
        /// The member's DefaultConfigurationAttribute string, if any, becomes the JSON default
        /// passed to Get.
        /// </summary>
        public T1 Get<T1>(Expression<Func<T, T1>> configurationExpression)
        {
            var configuration = retrieve(configurationExpression);
            var configurationName = configuration.Item1;
            var defaultConfiguration = configuration.Item2.OfType<Grassland.Declarative.DefaultConfigurationAttribute>().FirstOrDefault();

            string defaultValue = null; 
            if(defaultConfiguration != null)
            {
                defaultValue = defaultConfiguration.DefaultValue;  
            }
            return this.manager.Get<T1>(configurationName, defaultValue);
        }


        /// <summary>
        /// Builds the name by walking the member chain from the outermost member inward, then
        /// adding T's name. Example: for T named AppSettings and x =&gt; x.Mail.Host, names
        /// collects Host, Mail, AppSettings, and reversing gives "AppSettings.Mail.Host".
        /// Attributes come from the first member visited, here Host.
        /// </summary>
        private Tuple<string, List<Attribute>> retrieve<T3, P>(Expression<Func<T3, P>> expr)
        {
            List<Attribute> attributes = new List<Attribute>();
            List<string> names = new List<string>();
            MemberExpression memExp;
            switch (expr.Body.NodeType)
            {
                // A Convert node wraps the member when its value is boxed or cast, e.g. an int
                // property read through a Func returning object; unwrapping it reaches the member.
                case ExpressionType.ConvertChecked:
                case ExpressionType.Convert:
                    memExp = ((UnaryExpression)expr.Body).Operand as MemberExpression;
                    break;
                default:
                    memExp = expr.Body as MemberExpression;
                    break;

            }

            MemberInfo member = null;
            
            // The walk stops at the lambda parameter, which is not a MemberExpression; a body that
            // is no member access leaves only the type name and no attributes.
            while( memExp != null)
            {
                var currentName = memExp.Member.Name;
                if (member == null)
                {
                    member = memExp.Member;
                    
                }
                names.Add(currentName);


                memExp = memExp.Expression as MemberExpression;
            }

            if(member != null)
            {
                attributes = member.GetCustomAttributes(true).OfType<Attribute>().ToList();
            }

            
            // typeof(T) is the set's own type parameter, not T3.
            names.Add(typeof(T).Name);
            names.Reverse();

            return new Tuple<string, List<Attribute>>( string.Join(".", names.ToArray()), attributes);
        }
    }

    
}
