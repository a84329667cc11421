/*
 * Loads typed settings from a database table of named rows into the public properties that carry
 * ConfigurationPropertyAttribute, and writes a row for any such property that has none. Each
 * property maps to the row named by the attribute's Name, or by the property's own name when that
 * is empty. Int32, Boolean, Double and String values are stored as plain text and other types as
 * XML. Rows that match no property are kept in propertyBag, which GetConfiguration and Configure
 * fall back to when no public property has the given name. Save writes property values and the bag
 * back to the table.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Xml.Serialization;
using Grassland.Foundation;

namespace Grassland.Domain
{
    /// <summary>
    /// Grasslands configuration settings manager.
    /// Inherit configuration manager for static configuration parameters and manage
    /// extra properties by itself.
    /// </summary>
    public class GrasslandConfigurationManager
    {
        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public GrasslandConfigurationManager()
        {
            // Every new instance reads the table and may insert rows, so constructing one needs a
            // working ConfigurationContext.
            initialize();
        }

        /// <summary>
        /// Initialize configuration manager.
        /// </summary>
        private void initialize()
        {
            using (var dbContext = new ConfigurationContext())
            {
                // The rows are loaded once; each row that matches a property is removed from this
                // list, so what is left at the end becomes propertyBag.
                var settings = dbContext.ConfigurationSettings.ToList();
                foreach (var property in GetType().GetProperties())
                {
                    // Public properties without the attribute are skipped entirely.
                    var configAttribute = AttributeRetriever.GetAttribute<ConfigurationPropertyAttribute>(this, property);
                    if (configAttribute != null)
                    {
                        var configName = configAttribute.Name;
                        if (string.IsNullOrEmpty(configName))
                        {
                            configName = property.Name;
                        }
                        // SingleOrDefault throws if two rows share the same name.
                        var setting = settings.SingleOrDefault(x => x.Name == configName);
                        if (setting != null)
                        {
                            if (setting.Value != null)
                            {
                                // The branch follows the stored Type text, not the property's
                                // type. For example, Type "System.Int32" with Value "42" sets 42
                                // through Convert.ToInt32. Any other Type is read as XML using the
                                // property's declared type.
                                switch (setting.Type)
                                {
                                    case "System.Int32":
                                        property.SetValue(this, Convert.ToInt32(setting.Value), null);
                                        break;
                                    case "System.Boolean":
                                        property.SetValue(this, Convert.ToBoolean(setting.Value), null);
                                        break;
                                    case "System.Double":
                                        property.SetValue(this, Convert.ToDouble(setting.Value), null);
                                        break;
                                    case "System.String":
                                        property.SetValue(this, Convert.ToString(setting.Value), null);
                                        break;
                                    default:
                                        var serializer = new XmlSerializer(property.PropertyType);
                                        using (var reader = new StringReader(setting.Value))
                                        {
                                            try
                                            {
                                                property.SetValue(this, serializer.Deserialize(reader), null);
                                            }
                                            catch
                                            {
                                                // If the XML can't be read, the attribute default is
                                                // used, unless it is a bare object whose text is
                                                // "System.Object". In that case the property keeps
                                                // its current value.
                                                if (configAttribute.DefaultValue.ToString() != typeof(System.Object).ToString())
                                                {
                                                    property.SetValue(this, configAttribute.DefaultValue, null);
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                            // The matched row is removed even when its Value is null, so it never
                            // reaches propertyBag.
                            settings.Remove(setting);
                        }
                        else
                        {
                            // Each attributed property with no row gets a new row under the same
                            // name.
                            var settingValue = new ConfigurationSetting { Name = configName };
                            // A default whose lowercased text contains "object" leaves the row
                            // without Type or Value, and the property is not changed.
                            if (!configAttribute.DefaultValue.ToString().ToLower().Contains("object"))
                            {
                                // Type comes from the default's runtime type. A default of 5 gives
                                // Type "System.Int32" and Value "5".
                                settingValue.Type = configAttribute.DefaultValue.GetType().ToString();
                                switch (settingValue.Type)
                                {
                                    case "System.Int32":
                                    case "System.Boolean":
                                    case "System.Double":
                                    case "System.String":
                                        settingValue.Value = configAttribute.DefaultValue.ToString();
                                        break;
                                    default:
                                        // Defaults of any other type are stored as XML serialized
                                        // for their runtime type, matching how Save writes them.
                                        var serializer = new XmlSerializer(configAttribute.DefaultValue.GetType());
                                        using (StringWriter textWriter = new StringWriter())
                                        {
                                            serializer.Serialize(textWriter, configAttribute.DefaultValue);
                                            settingValue.Value = textWriter.ToString();
                                        }
                                        break;
                                }
                                property.SetValue(this, configAttribute.DefaultValue, null);
                            }
                            // The new row is added whether or not a default was written into it.
                            dbContext.ConfigurationSettings.Add(settingValue);
                        }
                    }
                }
                // Prepare extra properties
                propertyBag = settings.ToList();
                // One SaveChanges commits all rows inserted above; existing rows are not modified
                // during loading.
                dbContext.SaveChanges();
            }
        }

        #endregion
        #region Dynamic Configuration

        /// <summary>
        /// Used to store extra configuration serialized properties.
        /// </summary>
        private List<ConfigurationSetting> propertyBag { get; set; }
        /// <summary>
        /// Save configuration inside.
        /// </summary>
        public void Save()
        {
            // Save uses a fresh context, so the rows it updates are those in the table now, not
            // the ones read when the instance was built.
            using (var dbContext = new ConfigurationContext())
            {
                var settings = dbContext.ConfigurationSettings.ToList();
                foreach (var property in GetType().GetProperties())
                {
                    var configAttribute = AttributeRetriever.GetAttribute<ConfigurationPropertyAttribute>(this, property);
                    if (configAttribute != null)
                    {
                        var configName = configAttribute.Name;
                        if (string.IsNullOrEmpty(configName))
                        {
                            configName = property.Name;
                        }
                        // Only properties that already have a row are written here; a property
                        // whose row is missing, for example after Reset, gets no new row from
                        // Save.
                        var setting = settings.SingleOrDefault(x => x.Name == configName);
                        if (setting != null)
                        {
                            var value = property.GetValue(this, null);
                            // A null property value leaves the stored row unchanged.
                            if (value != null)
                            {
                                // Type is taken from the value's runtime type. A property declared
                                // as object holding 2.5 is stored as "System.Double" with Value
                                // "2.5".
                                setting.Type = property.GetValue(this, null).GetType().ToString();
                                switch (setting.Type)
                                {
                                    case "System.Int32":
                                    case "System.Boolean":
                                    case "System.Double":
                                    case "System.String":
                                        // ToString and the Convert calls used when loading both
                                        // follow the current culture, so Double text read back
                                        // under another culture may parse differently.
                                        setting.Value = value.ToString();
                                        break;
                                    default:
                                        var serializer = new XmlSerializer(value.GetType());
                                        using (StringWriter textWriter = new StringWriter())
                                        {
                                            serializer.Serialize(textWriter, value);
                                            setting.Value = textWriter.ToString();
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                {
                    // Bag entries are written after the properties, so a bag entry and a property
                    // sharing a row name leave the bag's Type and Value in that row.
                    foreach (var extraProperty in propertyBag)
                    {
                        // If the name already exists in the table, the bag's Type and Value are
                        // copied onto that tracked row. Otherwise the bag entry itself is
                        // inserted.
                        var setting = settings.FirstOrDefault(x => x.Name == extraProperty.Name);
                        if (setting != null)
                        {
                            setting.Type = extraProperty.Type;
                            setting.Value = extraProperty.Value;
                            dbContext.Entry(setting).State = System.Data.Entity.EntityState.Modified;
                        }
                        else
                        {
                            dbContext.ConfigurationSettings.Add(extraProperty);
                        }
                    }
                    // Property changes above are saved through change tracking on the loaded rows,
                    // together with the bag updates, in this single call.
                    dbContext.SaveChanges();
                }
            }
        }
        /// <summary>
        /// Retrieve configuration value.
        /// </summary>
        private T retrieveConfigurationValue<T>(ConfigurationSetting setting)
        {
            // A null or empty Value yields default(T), for example 0 for int or null for a class.
            if (string.IsNullOrEmpty(setting.Value))
            {
                return default(T);
            }
            else
            {
                var serializer = new XmlSerializer(typeof(T));
                using (var reader = new StringReader(setting.Value))
                {
                    try
                    {
                        // Any failure to read the XML as T, including a mismatched type, also
                        // yields default(T).
                        return (T)serializer.Deserialize(reader);
                    }
                    catch
                    {
                        return default(T);
                    }
                }
            }
        }
        /// <summary>
        /// Set external configuration values.
        /// </summary>
        private void setExtraConfigurationValue<T>(string configurationName, T value)
        {
            // The bag is changed only in memory; nothing reaches the table until Save.
            var setting = propertyBag.FirstOrDefault(x => x.Name == configurationName);
            if (setting == null)
            {
                // New bag entries get a Name and Value but no Type.
                setting = new ConfigurationSetting { Name = configurationName };
                propertyBag.Add(setting);
            }
            // The XML is written for the declared T, which is also the type GetConfiguration<T>
            // must use to read it back.
            var serializer = new XmlSerializer(typeof(T));
            using (var textWriter = new StringWriter())
            {
                serializer.Serialize(textWriter, value);
                setting.Value = textWriter.ToString();
            }
        }
        /// <summary>
        /// Reset configurations.
        /// </summary>
        public void Reset()
        {
            // Reset deletes every row but leaves the properties and propertyBag in memory
            // unchanged. A later Save then re-inserts only bag entries, and attributed properties
            // get rows again only when a new instance is constructed.
            using (var dbContext = new ConfigurationContext())
            {
                var configs = dbContext.ConfigurationSettings.ToList();
                foreach (var setting in configs)
                {
                    dbContext.ConfigurationSettings.Remove(setting);
                }
                dbContext.SaveChanges();
            }
        }

        #endregion

        #region Configuration Access

        /// <summary>
        /// Retrieve configuration by indexer.
        /// </summary>
        public object this[string name]
        {
            get
            {
                // The name is matched against any public property, attributed or not, by its
                // property name and not by the attribute's Name. An unknown name returns null.
                var property = GetType().GetProperties().FirstOrDefault(x => x.Name == name);
                if (property != null)
                {
                    return property.GetValue(this, null);
                }
                return null;
            }
            set
            {
                // Setting an unknown name is silently ignored and never reaches propertyBag.
                var property = GetType().GetProperties().FirstOrDefault(x => x.Name == name);
                if (property != null)
                {
                    property.SetValue(this, value, null);
                }
            }
        }
        /// <summary>
        /// Retrieve configuration by name.
        /// </summary>
        public T GetConfiguration<T>(string configurationName)
        {
            var property = GetType().GetProperties().FirstOrDefault(x => x.Name == configurationName);
            if (property != null)
            {
                // The boxed value is cast directly, so asking for a T other than the property's
                // value type throws InvalidCastException.
                return (T)property.GetValue(this, null);
            }
            // Names that match no property are looked up in propertyBag by row name and read as
            // XML of type T.
            if (propertyBag.FirstOrDefault(x => x.Name == configurationName) != null)
            {
                return this.retrieveConfigurationValue<T>(propertyBag.FirstOrDefault(x => x.Name == configurationName));
            }
            else
            {
                return default(T);
            }
        }
        /// <summary>
        /// Configure setting by name.
        /// </summary>
        public void Configure<T>(string configurationName, T value)
        {
            // A name that matches a property is set through reflection. A value of the wrong type
            // makes SetValue throw.
            var property = GetType().GetProperties().FirstOrDefault(x => x.Name == configurationName);
            if (property != null)
            {
                property.SetValue(this, value, null);
            }
            else
            {
                // Any other name, including an attribute Name that differs from its property name,
                // is stored in propertyBag instead.
                this.setExtraConfigurationValue<T>(configurationName, value);
            }
        }
        #endregion
    }
}
