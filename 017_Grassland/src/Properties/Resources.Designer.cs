namespace Grassland.Enterprise.Applications.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Grassland.Enterprise.Applications.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Continuous_management {
            get {
                return ResourceManager.GetString("Continuous_management", resourceCulture);
            }
        }
        
        public static string Label {
            get {
                return ResourceManager.GetString("Label", resourceCulture);
            }
        }
        
        public static string Material {
            get {
                return ResourceManager.GetString("Material", resourceCulture);
            }
        }
        
        public static string Ntfcn_Error {
            get {
                return ResourceManager.GetString("Ntfcn_Error", resourceCulture);
            }
        }
        
        public static string Ntfcn_Product_ItemExists {
            get {
                return ResourceManager.GetString("Ntfcn_Product_ItemExists", resourceCulture);
            }
        }
        
        public static string PhysicalProduct {
            get {
                return ResourceManager.GetString("PhysicalProduct", resourceCulture);
            }
        }
        
        public static string Serial_tracking {
            get {
                return ResourceManager.GetString("Serial_tracking", resourceCulture);
            }
        }
        
        public static string ServiceProduct {
            get {
                return ResourceManager.GetString("ServiceProduct", resourceCulture);
            }
        }
        
        public static string Trace_types {
            get {
                return ResourceManager.GetString("Trace_types", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string Unique {
            get {
                return ResourceManager.GetString("Unique", resourceCulture);
            }
        }
    }
}
