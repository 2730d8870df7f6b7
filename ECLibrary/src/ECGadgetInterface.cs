using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Microsoft.Win32;

namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>
    /// What the experience centre shares with its desktop gadget, under the gadget's registry key
    /// (ECConstants.GadgetRegPath): the category the gadget asks to open, the categories shown,
    /// and the new experiences.
    /// </summary>
    public static class ECGadgetInterface
    {
        /// <summary>The category the gadget asks the centre to open first; null for none.</summary>
        public static string getInitialCategory()
        {
            using (RegistryKey gadget = Registry.CurrentUser.OpenSubKey(ECConstants.GadgetRegPath))
            {
                return gadget == null ? null : gadget.GetValue("InitialCategory") as string;
            }
        }

        /// <summary>The shown categories changed: tells the gadget their ids.</summary>
        public static void updatehidden(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<ECCategory> shown = sender as ObservableCollection<ECCategory>;
            if (shown == null)
            {
                return;
            }
            string[] ids = new string[shown.Count];
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = shown[i].Id;
            }
            using (RegistryKey gadget = Registry.CurrentUser.CreateSubKey(ECConstants.GadgetRegPath))
            {
                gadget.SetValue("ShownCategories", string.Join(",", ids));
            }
        }

        /// <summary>Tells the gadget the new experiences: a value per experience, its title under its guid.</summary>
        public static void updateRegs(ObservableCollection<ECExperience> experiences)
        {
            using (RegistryKey gadget = Registry.CurrentUser.CreateSubKey(ECConstants.GadgetRegPath))
            {
                gadget.DeleteSubKeyTree("New", false);
                using (RegistryKey newExperiences = gadget.CreateSubKey("New"))
                {
                    foreach (ECExperience experience in experiences)
                    {
                        newExperiences.SetValue(experience.Guid, experience.Title ?? string.Empty);
                    }
                }
            }
        }
    }
}
