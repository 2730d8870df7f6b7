#pragma warning disable 1591

namespace DorreVan.PCHealthSecurity.Windows {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class WarrantyPII : global::System.Configuration.ApplicationSettingsBase {
        
        private static WarrantyPII defaultInstance = ((WarrantyPII)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new WarrantyPII())));
        
        public static WarrantyPII Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PIINever")]
        public string PIINever {
            get {
                return ((string)(this["PIINever"]));
            }
            set {
                this["PIINever"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PIIAlways")]
        public string PIIAlways {
            get {
                return ((string)(this["PIIAlways"]));
            }
            set {
                this["PIIAlways"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("HKEY_CURRENT_USER\\SOFTWARE")]
        public string PIIparentpath {
            get {
                return ((string)(this["PIIparentpath"]));
            }
            set {
                this["PIIparentpath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MellaDor\\DorreVan\\Warranty")]
        public string PIIkeyname {
            get {
                return ((string)(this["PIIkeyname"]));
            }
            set {
                this["PIIkeyname"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("HKEY_CURRENT_USER\\SOFTWARE\\MellaDor\\DorreVan\\Warranty")]
        public string PIIfullpath {
            get {
                return ((string)(this["PIIfullpath"]));
            }
            set {
                this["PIIfullpath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("HKEY_CURRENT_USER\\SOFTWARE\\MellaDor\\DorreVan\\Warranty")]
        public string PIIfullpath2 {
            get {
                return ((string)(this["PIIfullpath2"]));
            }
            set {
                this["PIIfullpath2"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("HKEY_CURRENT_USER\\SOFTWARE")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string PIIparentpath2 {
            get {
                return ((string)(this["PIIparentpath2"]));
            }
            set {
                this["PIIparentpath2"] = value;
            }
        }
    }
}
