/*
 * Declares a bare control whose whole look comes from the default style registered for its type.
 */
using System.Windows;
using System.Windows.Controls;
using DorreVan.Common;
using ExperienceCenter;
using IXVEVO.DALRITO.DorreVan.Utility;
using DorreVan.Common.Utility;

namespace ExperienceCenter.Controls
{
    public partial class CategoryThumbnail : Control
    {
        static CategoryThumbnail()
        {
            // Without this override the control would take the base Control style instead of its
            // own theme style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CategoryThumbnail),
                new FrameworkPropertyMetadata(typeof(CategoryThumbnail)));
        }
    }

}
