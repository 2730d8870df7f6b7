namespace DorreVan.Common.SystemStatus.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class BatteryMonitorConfig : global::System.Configuration.ApplicationSettingsBase {
        
        private static BatteryMonitorConfig defaultInstance = ((BatteryMonitorConfig)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new BatteryMonitorConfig())));
        
        public static BatteryMonitorConfig Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000")]
        public double InitialRefreshDelay {
            get {
                return ((double)(this["InitialRefreshDelay"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60000")]
        public double RefreshDelay {
            get {
                return ((double)(this["RefreshDelay"]));
            }
            set {
                this["RefreshDelay"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int HealthRefreshRatio {
            get {
                return ((int)(this["HealthRefreshRatio"]));
            }
            set {
                this["HealthRefreshRatio"] = value;
            }
        }
    }
}
