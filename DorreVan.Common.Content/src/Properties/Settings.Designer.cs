namespace DorreVan.Common.Content.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SupressExceptions {
            get {
                return ((bool)(this["SupressExceptions"]));
            }
            set {
                this["SupressExceptions"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SchemaValidation {
            get {
                return ((bool)(this["SchemaValidation"]));
            }
            set {
                this["SchemaValidation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\\_pack6\\hp-advisor\\src\\DorreVan\\Shared\\Content\\xsd\\")]
        public string ProjectGuideXSDPath {
            get {
                return ((string)(this["ProjectGuideXSDPath"]));
            }
            set {
                this["ProjectGuideXSDPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("urn:WPF_ProjectGuide")]
        public string ProjectGuideNamespace {
            get {
                return ((string)(this["ProjectGuideNamespace"]));
            }
            set {
                this["ProjectGuideNamespace"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("pp")]
        public string ProjectGuidePrefix {
            get {
                return ((string)(this["ProjectGuidePrefix"]));
            }
            set {
                this["ProjectGuidePrefix"] = value;
            }
        }
    }
}
