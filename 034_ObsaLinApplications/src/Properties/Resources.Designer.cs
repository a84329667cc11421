namespace ObsaLin.Applications.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ObsaLin.Applications.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Ntfcn_Error {
            get {
                return ResourceManager.GetString("Ntfcn_Error", resourceCulture);
            }
        }
        
        public static string Ntfcn_Payment_Duplicate_Document {
            get {
                return ResourceManager.GetString("Ntfcn_Payment_Duplicate_Document", resourceCulture);
            }
        }
        
        public static string Ntfcn_Product_ItemExists {
            get {
                return ResourceManager.GetString("Ntfcn_Product_ItemExists", resourceCulture);
            }
        }
        
        public static string Wizard_HaveReadAgreement {
            get {
                return ResourceManager.GetString("Wizard_HaveReadAgreement", resourceCulture);
            }
        }
        
        public static string Wizard_Text_EULA {
            get {
                return ResourceManager.GetString("Wizard_Text_EULA", resourceCulture);
            }
        }
        
        public static string Wizard_Text_HintScrollBottom {
            get {
                return ResourceManager.GetString("Wizard_Text_HintScrollBottom", resourceCulture);
            }
        }
        
        public static string Wizard_Text_NoteChangeLater {
            get {
                return ResourceManager.GetString("Wizard_Text_NoteChangeLater", resourceCulture);
            }
        }
        
        public static string Wizard_Text_WalkThrough {
            get {
                return ResourceManager.GetString("Wizard_Text_WalkThrough", resourceCulture);
            }
        }
        
        public static string Wizard_Text_WelcomeToGrassland {
            get {
                return ResourceManager.GetString("Wizard_Text_WelcomeToGrassland", resourceCulture);
            }
        }
    }
}
