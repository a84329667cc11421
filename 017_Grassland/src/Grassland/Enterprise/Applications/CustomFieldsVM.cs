/*
 * Builds the list of custom text fields a form should show for a business document and makes sure
 * the document's extension dictionary has an entry for each one. SetModel picks a configuration
 * section from the model's exact runtime type, checks two numbered custom text fields in that
 * section, and turns each enabled one into a binding path under Model.Extension. After the list is
 * rebuilt, the FieldsUpdated event hands it to any subscriber. The injected ConfigurationManager
 * must be set before SetModel is called, because every branch reads from it.
 */
using ObsaLin.Common;
using Grassland.Declarative;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;
using Grassland.Foundation;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Grassland.Enterprise.Applications
{
    [QuickPropertyChanged]
    public class CustomFieldsVM:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [RaiseChanged]
        public IExtensible Model { get; set; }

        /// <summary>
        /// Binding path strings, one for each enabled custom field, in field 1 then field 2 order;
        /// SetModel replaces this with a new list on every call.
        /// </summary>
        public List<String> Fields { get; set; }

        /// <summary>
        /// Resets the state and then fills it for the given document; extensible must be non-null,
        /// because its type and Extension are read directly.
        /// </summary>
        public void SetModel(IExtensible extensible)
        {
            Fields = new List<string>();
            Model = extensible;
            // The check compares exact types, so a subclass of DeliveryNote or SalesOrder falls
            // through to the final branch.
            if(extensible.GetType()==typeof(DeliveryNote))
            {
                if(ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x=>x.Delivering.CustomFields.CustomTextField1.Enable))
                {
                    String fieldName1= ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Delivering.CustomFields.CustomTextField1.FieldName);
                    // The entry is added only when the key is absent, so a value the document
                    // already holds is kept rather than overwritten with an empty string.
                    if(!(extensible.Extension as IDictionary<string, object>).ContainsKey(fieldName1))
                    {
                        (extensible.Extension as IDictionary<string, object>).Add(fieldName1, string.Empty);
                    }
                    // For example, a configured FieldName of "Carrier" produces the path
                    // "Model.Extension.Carrier".
                    this.Fields.Add("Model.Extension." + fieldName1);
                }

                if(ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.Delivering.CustomFields.CustomTextField2.Enable))
                {
                    String fieldName2 = ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.Delivering.CustomFields.CustomTextField2.FieldName);
                    if (!(extensible.Extension as IDictionary<string, object>).ContainsKey(fieldName2))
                    {
                        (extensible.Extension as IDictionary<string, object>).Add(fieldName2, string.Empty);
                    }
                    // If both fields are configured with the same name, the dictionary gets one
                    // entry but Fields gets the same path twice.
                    this.Fields.Add("Model.Extension."+ fieldName2);
                }
            }
            else if (extensible.GetType() == typeof(SalesOrder))
            {
                if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.SalesOrder.CustomFields.CustomTextField1.Enable))
                {
                    String fieldName1 = ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.SalesOrder.CustomFields.CustomTextField1.FieldName);
                    if (!(extensible.Extension as IDictionary<string, object>).ContainsKey(fieldName1))
                    {
                        (extensible.Extension as IDictionary<string, object>).Add(fieldName1, string.Empty);
                    }
                    this.Fields.Add("Model.Extension." + fieldName1);
                }

                if (ConfigurationManager.Set<CRMConfiguration>().Get<bool>(x => x.SalesOrder.CustomFields.CustomTextField2.Enable))
                {
                    String fieldName2 = ConfigurationManager.Set<CRMConfiguration>().Get<String>(x => x.SalesOrder.CustomFields.CustomTextField2.FieldName);
                    if (!(extensible.Extension as IDictionary<string, object>).ContainsKey(fieldName2))
                    {
                        (extensible.Extension as IDictionary<string, object>).Add(fieldName2, string.Empty);
                    }
                    this.Fields.Add("Model.Extension." + fieldName2);
                }
            }
            else
            {
                // Any type other than exactly DeliveryNote or SalesOrder uses the ERP Purchasing
                // section instead of the CRM one.
                if (ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.CustomFields.CustomTextField1.Enable))
                {
                    String fieldName1 = ConfigurationManager.Set<ERPConfiguration>().Get<String>(x => x.Purchasing.CustomFields.CustomTextField1.FieldName);
                    if (!(extensible.Extension as IDictionary<string, object>).ContainsKey(fieldName1))
                    {
                        (extensible.Extension as IDictionary<string, object>).Add(fieldName1, string.Empty);
                    }
                    this.Fields.Add("Model.Extension." + fieldName1);
                }

                if (ConfigurationManager.Set<ERPConfiguration>().Get<bool>(x => x.Purchasing.CustomFields.CustomTextField2.Enable))
                {
                    String fieldName2 = ConfigurationManager.Set<ERPConfiguration>().Get<String>(x => x.Purchasing.CustomFields.CustomTextField2.FieldName);
                    if (!(extensible.Extension as IDictionary<string, object>).ContainsKey(fieldName2))
                    {
                        (extensible.Extension as IDictionary<string, object>).Add(fieldName2, string.Empty);
                    }
                    this.Fields.Add("Model.Extension." + fieldName2);
                }
            }

            // Subscribers are notified once, after both fields are processed, and receive the new
            // list even when it is empty.
            this.OnFieldsUpdated();
        }

        /// <summary>
        /// Receives the Fields list itself rather than a copy.
        /// </summary>
        public event Action<List<String>> FieldsUpdated;

        public void OnFieldsUpdated()
        {
            // Does nothing when there are no subscribers.
            if(FieldsUpdated!=null)
            {
                this.FieldsUpdated(this.Fields);
            }
        }
    }
}
