using System.Globalization;
using System.Resources;

namespace DorreVan.ECenter.ECLibrary
{
    /// <summary>
    /// The experience centre's texts, in the user's language where ECDataLocalizedResources.resx
    /// has a culture of it.
    /// </summary>
    public static class ECDataLocalizedResources
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("DorreVan.ECenter.ECLibrary.ECDataLocalizedResources", typeof(ECDataLocalizedResources).Assembly);

        public static ResourceManager ResourceManager
        {
            get { return resourceManager; }
        }

        /// <summary>The language of the texts; null for the user's.</summary>
        public static CultureInfo Culture { get; set; }

        public static string OrphanCategoryTitle
        {
            get { return ResourceManager.GetString("OrphanCategoryTitle", Culture); }
        }

        public static string OrphanCategoryDescription
        {
            get { return ResourceManager.GetString("OrphanCategoryDescription", Culture); }
        }

        public static string NewCategoryTitle
        {
            get { return ResourceManager.GetString("NewCategoryTitle", Culture); }
        }

        public static string NewCategoryDescription
        {
            get { return ResourceManager.GetString("NewCategoryDescription", Culture); }
        }

        public static string ShowHiddenCategory
        {
            get { return ResourceManager.GetString("ShowHiddenCategory", Culture); }
        }

        public static string Loading
        {
            get { return ResourceManager.GetString("Loading", Culture); }
        }

        public static string GetConnectedFirst
        {
            get { return ResourceManager.GetString("GetConnectedFirst", Culture); }
        }

        public static string MovieLoadProblemText
        {
            get { return ResourceManager.GetString("MovieLoadProblemText", Culture); }
        }
    }
}
