/*
 * Declares a templated control with no behaviour of its own; its look comes entirely from the
 * default style keyed to its type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace ExperienceCenter.Controls
{
    public partial class CategoryThumbnail : Control
    {
        public CategoryThumbnail()
        {
        }
    }
}
