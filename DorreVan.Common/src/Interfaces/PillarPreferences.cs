/*
 * Plain settable holder for one entry of IPillar.Preferences: display name, tooltip, icon path and
 * the WPF Page to show. No value is checked, and each property starts null.
 */
using System.Windows.Controls;

namespace DorreVan.Common.Interfaces
{
    public class PillarPreferences
    {
        string displayName;
        string tooltip;
        string iconPath;
        Page page;

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public string Tooltip
        {
            get { return tooltip; }
            set { tooltip = value; }
        }

        public string IconPath
        {
            get { return iconPath; }
            set { iconPath = value; }
        }

        public Page Page
        {
            get { return page; }
            set { page = value; }
        }
    }
}
