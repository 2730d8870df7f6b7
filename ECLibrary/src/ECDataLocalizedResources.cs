/*
 * Serves the experience centre's display texts by name from one embedded resource set through a
 * single shared ResourceManager. Each property looks up its string on every read, so the text
 * follows the current UI culture at that moment and falls back to the neutral resources when no
 * culture-specific set exists. A name missing from the resources yields null.
 */
using System.Resources;

namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>
    /// The experience centre's texts, in the user's language where ECDataLocalizedResources.resx
    /// has a culture of it.
    /// </summary>
    public static class ECDataLocalizedResources
    {
        /// <summary>
        /// The base name must match the embedded resource's full name in this assembly, or every
        /// lookup throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager resourceManager =
            new ResourceManager("DorreVan.ECenter.ECLibrary.ECDataLocalizedResources", typeof(ECDataLocalizedResources).Assembly);

        public static string OrphanCategoryTitle
        {
            get { return resourceManager.GetString("OrphanCategoryTitle"); }
        }

        public static string OrphanCategoryDescription
        {
            get { return resourceManager.GetString("OrphanCategoryDescription"); }
        }

        public static string NewCategoryTitle
        {
            get { return resourceManager.GetString("NewCategoryTitle"); }
        }

        public static string NewCategoryDescription
        {
            get { return resourceManager.GetString("NewCategoryDescription"); }
        }

        public static string ShowHiddenCategory
        {
            get { return resourceManager.GetString("ShowHiddenCategory"); }
        }

        public static string Loading
        {
            get { return resourceManager.GetString("Loading"); }
        }

        public static string GetConnectedFirst
        {
            get { return resourceManager.GetString("GetConnectedFirst"); }
        }

        public static string MovieLoadProblemText
        {
            get { return resourceManager.GetString("MovieLoadProblemText"); }
        }
    }
}
