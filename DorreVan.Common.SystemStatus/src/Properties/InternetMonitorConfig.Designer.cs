namespace DorreVan.Common.SystemStatus.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class InternetMonitorConfig : global::System.Configuration.ApplicationSettingsBase {
        
        private static InternetMonitorConfig defaultInstance = ((InternetMonitorConfig)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new InternetMonitorConfig())));
        
        public static InternetMonitorConfig Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10000")]
        public long PingTimeout {
            get {
                return ((long)(this["PingTimeout"]));
            }
            set {
                this["PingTimeout"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16")]
        public int PingDataSeg {
            get {
                return ((int)(this["PingDataSeg"]));
            }
            set {
                this["PingDataSeg"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15000")]
        public long PingInterval {
            get {
                return ((long)(this["PingInterval"]));
            }
            set {
                this["PingInterval"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("300000")]
        public long BandwidthMonitorWindow {
            get {
                return ((long)(this["BandwidthMonitorWindow"]));
            }
            set {
                this["BandwidthMonitorWindow"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10000")]
        public long BandwidthRefreshInterval {
            get {
                return ((long)(this["BandwidthRefreshInterval"]));
            }
            set {
                this["BandwidthRefreshInterval"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public float WarnAtQuality {
            get {
                return ((float)(this["WarnAtQuality"]));
            }
            set {
                this["WarnAtQuality"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000")]
        public long CriticalNarrowLat {
            get {
                return ((long)(this["CriticalNarrowLat"]));
            }
            set {
                this["CriticalNarrowLat"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("200")]
        public long CriticalBroadLat {
            get {
                return ((long)(this["CriticalBroadLat"]));
            }
            set {
                this["CriticalBroadLat"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("300")]
        public long WarnNarrowLat {
            get {
                return ((long)(this["WarnNarrowLat"]));
            }
            set {
                this["WarnNarrowLat"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public long WarnBroadLat {
            get {
                return ((long)(this["WarnBroadLat"]));
            }
            set {
                this["WarnBroadLat"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public long MaxCapasityModifier {
            get {
                return ((long)(this["MaxCapasityModifier"]));
            }
            set {
                this["MaxCapasityModifier"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("70")]
        public long GoodNarrowLat {
            get {
                return ((long)(this["GoodNarrowLat"]));
            }
            set {
                this["GoodNarrowLat"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("25")]
        public long GoodBroadLat {
            get {
                return ((long)(this["GoodBroadLat"]));
            }
            set {
                this["GoodBroadLat"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WasConnected {
            get {
                return ((bool)(this["WasConnected"]));
            }
            set {
                this["WasConnected"] = value;
            }
        }
    }
}
