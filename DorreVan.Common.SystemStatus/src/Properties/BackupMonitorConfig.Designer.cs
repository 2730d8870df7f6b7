namespace DorreVan.Common.SystemStatus.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class BackupMonitorConfig : global::System.Configuration.ApplicationSettingsBase {
        
        private static BackupMonitorConfig defaultInstance = ((BackupMonitorConfig)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new BackupMonitorConfig())));
        
        public static BackupMonitorConfig Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000")]
        public long InitialRefreshDelay {
            get {
                return ((long)(this["InitialRefreshDelay"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60000")]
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
        [global::System.Configuration.DefaultSettingValueAttribute("BackupStates.xml")]
        public string ContentFile {
            get {
                return ((string)(this["ContentFile"]));
            }
            set {
                this["ContentFile"] = value;
            }
        }
    }
}
