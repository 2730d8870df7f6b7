using System;
using System.IO;

namespace DorreVan.Common.Utility
{
    /// <summary>
    /// Where the localized content and the user's data are kept: the content of the user's
    /// language is copied beside the program (CopyLocContent), into its Content folder.
    /// </summary>
    public static class HPCultureInfo
    {
        public static readonly string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MellaDor", "DorreVan");

        public static string DynamicContentFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content"); }
        }
    }
}
