namespace DorreVan.Common.SystemStatus.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class StorageMonitorConfig : global::System.Configuration.ApplicationSettingsBase {
        
        private static StorageMonitorConfig defaultInstance = ((StorageMonitorConfig)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new StorageMonitorConfig())));
        
        public static StorageMonitorConfig Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5000")]
        public int UpdateFrequency {
            get {
                return ((int)(this["UpdateFrequency"]));
            }
            set {
                this["UpdateFrequency"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.3")]
        public float WarnAtPercent {
            get {
                return ((float)(this["WarnAtPercent"]));
            }
            set {
                this["WarnAtPercent"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.05")]
        public float CriticalAtPercent {
            get {
                return ((float)(this["CriticalAtPercent"]));
            }
            set {
                this["CriticalAtPercent"] = value;
            }
        }
    }
}
