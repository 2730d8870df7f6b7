/*
 * Declares a templated control with no behaviour of its own; its look comes entirely from the
 * default style keyed to its type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace ExperienceCenter.Controls
{
    public class CategoryThumbnail : Control
    {
        static CategoryThumbnail()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CategoryThumbnail), new FrameworkPropertyMetadata(typeof(CategoryThumbnail)));
        }

        public CategoryThumbnail()
        {
        }
    }
}
