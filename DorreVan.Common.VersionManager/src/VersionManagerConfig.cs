/*
 * Exposes the updater's settings as typed properties over the ApplicationSettingsBase indexer.
 * Each property reads its value by a string key and falls back to the text in its
 * DefaultSettingValue attribute when no stored value exists. All callers share one synchronized
 * instance through Default. User-scoped settings have setters and can be changed and saved per
 * user. Application-scoped ones, such as the request template and the reply field names, have no
 * setter and are read-only at run time. Several path pieces begin with a backslash so they can be
 * joined straight onto a base directory string.
 */
namespace DorreVan.Common.VersionManager
{
    /// <summary>
    /// Every getter converts the indexer's object result to the declared property type. Stored text
    /// is turned into that type by the settings system using the property's type, so a property's
    /// type and its default text must agree.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner." +
        "SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed class VersionManagerConfig : global::System.Configuration.ApplicationSettingsBase
    {
        
        /// <summary>
        /// Built once, when the type is first used. Synchronized marks the instance so that its
        /// indexer locks on each access, and it returns that same object, which is why the cast
        /// back to VersionManagerConfig succeeds.
        /// </summary>
        private static VersionManagerConfig defaultInstance = ((VersionManagerConfig)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new VersionManagerConfig())));
        
        /// <summary>
        /// Other instances built with this constructor read the same stored settings but keep their
        /// own in-memory values, so unsaved changes made through one of them are not seen through
        /// Default.
        /// </summary>
        public VersionManagerConfig() {
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
        
        /// <summary>
        /// Returns the single shared instance created in the static field, so reads and writes from
        /// anywhere in the program see the same in-memory values.
        /// </summary>
        public static VersionManagerConfig Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// User-scoped, so a value saved for the current user replaces this default on later runs.
        /// SimulateSyncUrl holds the alternate address, and nothing in this class picks between the
        /// two.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.sync-service.example/cxs-rss/sync-request")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string SyncUrl {
            get {
                // The key must match the property name exactly. A misspelled key makes the indexer
                // throw SettingsPropertyNotFoundException instead of returning null.
                return ((string)(this["SyncUrl"]));
            }
            set {
                this["SyncUrl"] = value;
            }
        }
        
        /// <summary>
        /// Staging counterpart of SyncUrl, with the same scope and storage.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("https://stage.sync-service.example/cxs-rss/sync-request")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string SimulateSyncUrl {
            get {
                return ((string)(this["SimulateSyncUrl"]));
            }
            set {
                this["SimulateSyncUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("VersionManagerTracing")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string TraceName {
            get {
                return ((string)(this["TraceName"]));
            }
            set {
                this["TraceName"] = value;
            }
        }
        
        /// <summary>
        /// Holds only a file name with no folder, so where the log lands depends on the directory
        /// it is combined with when used.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("VersionManager.log.xml")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string LogFile {
            get {
                return ((string)(this["LogFile"]));
            }
            set {
                this["LogFile"] = value;
            }
        }
        
        /// <summary>
        /// The default text "False" is converted to bool by the settings system, so tracing stays
        /// off until a user-scoped True is saved.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool TraceOn {
            get {
                // This unboxing cast works only because the setting's type is bool. Changing the
                // property type without changing this cast would throw InvalidCastException.
                return ((bool)(this["TraceOn"]));
            }
            set {
                this["TraceOn"] = value;
            }
        }
        
        /// <summary>
        /// Absolute folder ending in a backslash, so a plain file name such as AdvisorExe can be
        /// appended directly. Adding a value that starts with a backslash, such as
        /// VersionStatusDirPath, would give a doubled separator.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Program Files\\MellaDor\\DorreVan\\")]
        public string AdvisorPath {
            get {
                return ((string)(this["AdvisorPath"]));
            }
            set {
                this["AdvisorPath"] = value;
            }
        }
        
        /// <summary>
        /// Full path to an executable, paired with UpdaterSimulationDownloadDirectory. Both are
        /// user-scoped, so they can be pointed elsewhere per user without changing application
        /// configuration.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(" C:\\_pack5\\ixvevo-advisor\\src\\DorreVan\\Shared\\RecoveryManager\\obj\\Release\\AdvisorU" +
            "pdate.exe")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string UpdaterSimulationLocation {
            get {
                return ((string)(this["UpdaterSimulationLocation"]));
            }
            set {
                this["UpdaterSimulationLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(" C:\\ProgramData\\MellaDor\\DorreVan\\installers\\advisorpack2")]
        public string UpdaterSimulationDownloadDirectory {
            get {
                return ((string)(this["UpdaterSimulationDownloadDirectory"]));
            }
            set {
                this["UpdaterSimulationDownloadDirectory"] = value;
            }
        }
        
        /// <summary>
        /// Application-scoped with no setter, so callers can only read the template. It holds
        /// composite-format slots {0} to {6}: {0} os, {1} locale, {2} uuid, {3} lang_code, {4}
        /// country, {5} the value of the DorreVan.exe field and {6} the OSBit field. Filling it
        /// with string.Format needs at least seven arguments in that order, and any literal brace
        /// added to the text must be doubled or a FormatException follows. Inserted values are not
        /// XML-escaped, so a quote or ampersand in an argument would break the document.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-8""?>
<sync-request version=""1.0.0"" response_type=""synchronous"">
  <header>
    <client-info os=""{0}"" locale=""{1}"" uuid=""{2}"" />
    <security-info principal=""YOUR_PRINCIPAL"" credentials=""YOUR_CREDENTIALS"" version=""1.0.0"" />
  </header>
  <payload>
    <profile index=""1"" city=""NONE"" state=""NONE"" zipcode=""NONE"" lang_code=""{3}"" country=""{4}"" area_code=""NONE"" phone_number=""NONE"" country_access_cd=""1"">
      <peripheral sku=""|"" index=""1"" type=""016"" manufacturer=""000"" purchase_channel=""000"" />
      <extensible-field name=""DorreVan.exe"" value=""{5}"" />
      <extensible-field name=""OSBit"" value=""{6}"" />
      <extensible-field name=""SyncApp"" value=""DorreVan"" />
    </profile>
  </payload>
</sync-request>")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string SyncRequest {
            get {
                return ((string)(this["SyncRequest"]));
            }
        }
        
        /// <summary>
        /// Read-only at run time; its value is the single word the default shows, compared or
        /// passed by whatever reads it.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("CheckOnly")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string CheckOnly {
            get {
                return ((string)(this["CheckOnly"]));
            }
        }

        /// <summary>
        /// The value is the name of a field in the sync reply. It is application-scoped, so
        /// changing which field is read means editing configuration, not calling a setter. The same
        /// holds for the xa settings below.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("bundle")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string xeBundle {
            get {
                return ((string)(this["xeBundle"]));
            }            
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("host_sites")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string xaHostSites {
            get {
                return ((string)(this["xaHostSites"]));
            }
        }

        [global::System.Configuration.DefaultSettingValueAttribute("type")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string xaType {
            get {
                return ((string)(this["xaType"]));
            }
        }
        
        /// <summary>
        /// Stored without a leading dot, so code that builds a file name from it must supply the
        /// dot itself.
        /// </summary>
        [global::System.Configuration.DefaultSettingValueAttribute("upd")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string FileExtensionUPD {
            get {
                return ((string)(this["FileExtensionUPD"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("checksum")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string xaChecksum {
            get {
                return ((string)(this["xaChecksum"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("install_url")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string xaInstallUrl {
            get {
                return ((string)(this["xaInstallUrl"]));
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("name")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string xaDownloadFilename {
            get {
                return ((string)(this["xaDownloadFilename"]));
            }
        }
        
        /// <summary>
        /// Bare executable name with no folder, meant to be joined to a directory such as
        /// AdvisorPath, which already ends in a separator.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DorreVan.exe")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string AdvisorExe {
            get {
                return ((string)(this["AdvisorExe"]));
            }
            set {
                this["AdvisorExe"] = value;
            }
        }
        
        /// <summary>
        /// Status and action file names are plain names with no leading separator. Unlike
        /// VersionStatusDirPath, they need a separator added when appended to a directory.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AdvisorVersionStatus.txt")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string AdvisorVersionStatusFile {
            get {
                return ((string)(this["AdvisorVersionStatusFile"]));
            }
            set {
                this["AdvisorVersionStatusFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AdvisorVersionAction.txt")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string AdvisorVersionActionFile {
            get {
                return ((string)(this["AdvisorVersionActionFile"]));
            }
            set {
                this["AdvisorVersionActionFile"] = value;
            }
        }
        
        /// <summary>
        /// The default equals the name of a standard Windows environment variable, and
        /// ProgramFilesDirectory below follows the same pattern. The setting holds that name, not a
        /// resolved path.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ProgramData")]
        public string ProgramDataDirectory {
            get {
                return ((string)(this["ProgramDataDirectory"]));
            }
            set {
                this["ProgramDataDirectory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ProgramFiles")]
        public string ProgramFilesDirectory {
            get {
                return ((string)(this["ProgramFilesDirectory"]));
            }
            set {
                this["ProgramFilesDirectory"] = value;
            }
        }
        
        /// <summary>
        /// Starts with a backslash and has no trailing one, so it joins onto a base folder that
        /// lacks a trailing separator. A file name added after it needs its own separator.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\\MellaDor\\DorreVan")]
        public string VersionStatusDirPath {
            get {
                return ((string)(this["VersionStatusDirPath"]));
            }
            set {
                this["VersionStatusDirPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("VersionManager.exe")]
        public string VersionManagerExe {
            get {
                return ((string)(this["VersionManagerExe"]));
            }
            set {
                this["VersionManagerExe"] = value;
            }
        }
        
        /// <summary>
        /// Leading backslash like VersionStatusDirPath, so the result is a file path only when
        /// appended to a directory string without a trailing separator.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\\SyncResponse.xml")]
        public string SyncResponseFile {
            get {
                return ((string)(this["SyncResponseFile"]));
            }
            set {
                this["SyncResponseFile"] = value;
            }
        }
        
        /// <summary>
        /// Holds the name of an environment variable rather than a path. Reading the path takes a
        /// separate environment lookup, which returns null when the variable is not set.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AdvisorSystemPath")]
        public string AdvisorSystemPathEnvironmentVariable {
            get {
                return ((string)(this["AdvisorSystemPathEnvironmentVariable"]));
            }
            set {
                this["AdvisorSystemPathEnvironmentVariable"] = value;
            }
        }
        
        /// <summary>
        /// Same form as AdvisorSystemPathEnvironmentVariable: a variable name whose value has to be
        /// looked up separately.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("coreSystemPath")]
        public string CoreSystemPathEnvironmentVariable {
            get {
                return ((string)(this["CoreSystemPathEnvironmentVariable"]));
            }
            set {
                this["CoreSystemPathEnvironmentVariable"] = value;
            }
        }
        
        /// <summary>
        /// User-scoped action word. Its default is the same text as the property name, so a saved
        /// per-user value is the only way it differs.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("InstallUpdates")]
        public string InstallUpdatesAction {
            get {
                return ((string)(this["InstallUpdatesAction"]));
            }
            set {
                this["InstallUpdatesAction"] = value;
            }
        }
        
        /// <summary>
        /// Leading backslash with no trailing one, following the same joining rule as
        /// VersionStatusDirPath and SyncResponseFile.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\\Installers")]
        public string InstallersDirectory {
            get {
                return ((string)(this["InstallersDirectory"]));
            }
            set {
                this["InstallersDirectory"] = value;
            }
        }
    }
}
