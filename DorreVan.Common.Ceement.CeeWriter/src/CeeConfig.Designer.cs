namespace DorreVan.Common.Ceement.CeeWriter {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class CeeConfig : global::System.Configuration.ApplicationSettingsBase {        
        
        private static CeeConfig defaultInstance = ((CeeConfig)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new CeeConfig())));

        public static CeeConfig Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%USERPROFILE%\\AppData\\Roaming\\mellador\\DorreVan\\cee")]
        public string CeeLogPath {
            get {
                return ((string)(this["CeeLogPath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("To help IXVEVO improve the customer experience, you can send anonymous data" +
            " to IXVEVO the next time you connect to the Internet. The data is not personally" +
            " identifiable and will not be shared. To read IXVEVO\'s privacy statement, visit " +
            "http://www.vendor.example")]
        public string Comment {
            get {
                return ((string)(this["Comment"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%programfiles%\\mellador\\sdp\\ceement\\HPCee.exe")]
        public string CeeAppPath {
            get {
                return ((string)(this["CeeAppPath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%programfiles%\\MellaDor\\SDP\\ceement.ini")]
        public string SysOptInPath {
            get {
                return ((string)(this["SysOptInPath"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("09/20/2006 15:21:00")]
        public global::System.DateTime NextTransferTime {
            get {
                return ((global::System.DateTime)(this["NextTransferTime"]));
            }
            set {
                this["NextTransferTime"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("advisor")]
        public string CeeAppID {
            get {
                return ((string)(this["CeeAppID"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public int NextElementSeq {
            get {
                return ((int)(this["NextElementSeq"]));
            }
            set {
                this["NextElementSeq"] = value;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PreferenceExecutable.exe")]
        public string PrefSetterPath {
            get {
                return ((string)(this["PrefSetterPath"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("168")]
        public int CeeIntervalInHour {
            get {
                return ((int)(this["CeeIntervalInHour"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int WriteIntervalInMin {
            get {
                return ((int)(this["WriteIntervalInMin"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public int MaxFileSizeInKB {
            get {
                return ((int)(this["MaxFileSizeInKB"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int MaxElementInBuffer {
            get {
                return ((int)(this["MaxElementInBuffer"]));
            }
            set {
                this["MaxElementInBuffer"] = value;
            }
        }
    }
}
