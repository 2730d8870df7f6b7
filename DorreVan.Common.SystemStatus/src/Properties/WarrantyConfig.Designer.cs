namespace DorreVan.Common.SystemStatus.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class WarrantyConfig : global::System.Configuration.ApplicationSettingsBase {
        
        private static WarrantyConfig defaultInstance = ((WarrantyConfig)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new WarrantyConfig())));
        
        public static WarrantyConfig Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        public int MfgTermMonths {
            get {
                return ((int)(this["MfgTermMonths"]));
            }
            set {
                this["MfgTermMonths"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ESPTermMonths {
            get {
                return ((int)(this["ESPTermMonths"]));
            }
            set {
                this["ESPTermMonths"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://support.example/warranty/extended-service-plans")]
        public string ESPUrl {
            get {
                return ((string)(this["ESPUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://support.example/")]
        public string SupportUrl {
            get {
                return ((string)(this["SupportUrl"]));
            }
        }
    }
}
