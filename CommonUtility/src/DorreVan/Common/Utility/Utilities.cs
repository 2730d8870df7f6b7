using Microsoft.Win32;

namespace DorreVan.Common.Utility
{
    /// <summary>
    /// What the pillars share: their texts (PillarContent.Current) and the user's consent to
    /// update over the network, kept in the registry.
    /// </summary>
    public static class Utilities
    {
        private const string SettingsKey = @"SOFTWARE\MellaDor\DorreVan";
        private const string AllowToUpdateValue = "AllowToUpdate";

        public static void SetPillarContentObject(IPillarContent pillarContent)
        {
            PillarContent.Register(pillarContent);
        }

        public static bool AllowToUpdate
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
                {
                    return key != null && 1.Equals(key.GetValue(AllowToUpdateValue));
                }
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                {
                    key.SetValue(AllowToUpdateValue, value ? 1 : 0, RegistryValueKind.DWord);
                }
            }
        }
    }
}
