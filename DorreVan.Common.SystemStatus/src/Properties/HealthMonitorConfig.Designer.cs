namespace DorreVan.Common.SystemStatus.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class HealthMonitorConfig : global::System.Configuration.ApplicationSettingsBase {
        
        private static HealthMonitorConfig defaultInstance = ((HealthMonitorConfig)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new HealthMonitorConfig())));
        
        public static HealthMonitorConfig Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("HealthStates.xml")]
        public string ContentFile {
            get {
                return ((string)(this["ContentFile"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("360000")]
        public long RefreshDelay {
            get {
                return ((long)(this["RefreshDelay"]));
            }
            set {
                this["RefreshDelay"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2200")]
        public long InitialRefreshDelay {
            get {
                return ((long)(this["InitialRefreshDelay"]));
            }
            set {
                this["InitialRefreshDelay"] = value;
            }
        }
    }
}
