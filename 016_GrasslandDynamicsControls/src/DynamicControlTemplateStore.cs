/*
 * Keeps two registries of controls keyed by string, reached through a lazily created single
 * instance: one for edit generation and one for every other generation type. Each entry holds
 * either a ready control object or a Type. Retrieval returns a stored object as is, or asks the
 * current ServiceLocator to build an instance of a stored type on every call. Registering under an
 * existing key replaces the earlier entry in that registry only.
 */
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Grassland.Dynamics.Controls {
    public class DynamicControlTemplateStore {
        private DynamicControlTemplateStore() {
        }

        private static DynamicControlTemplateStore instance;

        public static DynamicControlTemplateStore Instance {
            get {
                if (instance == null) {
                    instance = new DynamicControlTemplateStore();
                }
                return instance;
            }
        }

        /// <summary>
        /// Values are Control instances or Types. Which registry a call uses depends only on
        /// whether generationType equals GenerationType.Edit, so every other value shares
        /// displayStore.
        /// </summary>
        private Dictionary<String, Object> editorStore = new Dictionary<String, Object>();
        private Dictionary<String, Object> displayStore = new Dictionary<String, Object>();

        /// <summary>
        /// Upserts, so a second call with the same key and generation type overwrites the first and
        /// the last registration wins; a null key throws from Dictionary.
        /// </summary>
        public void AddTemplate(String key, Object control, GenerationType generationType = GenerationType.Edit) {
            if (generationType == GenerationType.Edit) {
                if (this.editorStore.ContainsKey(key)) {
                    this.editorStore[key] = control;
                }
                else {
                    this.editorStore.Add(key, control);
                }
            }
            else {
                if (this.displayStore.ContainsKey(key)) {
                    this.displayStore[key] = control;
                }
                else {
                    this.displayStore.Add(key, control);
                }
            }
        }

        public void AddTemplateType(String key, Type controlType , GenerationType generationType = GenerationType.Edit) {
            if (generationType == GenerationType.Edit) {
                if (this.editorStore.ContainsKey(key)) {
                    this.editorStore[key] = controlType;
                }
                else {
                    this.editorStore.Add(key, controlType);
                }
            }
            else {
                if (this.displayStore.ContainsKey(key)) {
                    this.displayStore[key] = controlType;
                }
                else {
                    this.displayStore.Add(key, controlType);
                }
            }
        }

        public bool RemoveTemplate(String key , GenerationType generationType = GenerationType.Edit) {
            if (generationType == GenerationType.Edit) {
                return this.editorStore.Remove(key);
            }
            else {
                return this.displayStore.Remove(key);
            }
        }

        public Control RetrieveControl(String key , GenerationType generationType = GenerationType.Edit) {
            if (generationType == GenerationType.Edit) {
                if (this.editorStore.ContainsKey(key)) {
                    // A Type entry is resolved through ServiceLocator.Current each time, so
                    // whether callers get a new instance per call depends on the container, while
                    // a stored object is the same instance every time.
                    if (this.editorStore[key] is Type) {
                        return ServiceLocator.Current.GetInstance(this.editorStore[key] as Type) as Control;
                    }
                    else {
                        return this.editorStore[key] as Control;
                    }
                }
                else {
                    // A missing key yields null rather than throwing; null also comes back when
                    // the stored or resolved object is not a Control.
                    return null;
                }
            }
            else {
                if (this.displayStore.ContainsKey(key)) {
                    if (this.displayStore[key] is Type) {
                        return ServiceLocator.Current.GetInstance(this.displayStore[key] as Type) as Control;
                    }
                    else {
                        return this.displayStore[key] as Control;
                    }
                }
                else {
                    return null;
                }
            }
        }
    }
}
