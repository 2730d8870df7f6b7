/*
 * Turns a category key bound from the view model into its selected-state icon, falling back to a
 * shared generic image when that category's file is missing.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace ExperienceCenter.Utils
{
    public class ExplodedIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) // from viewmodel to view 
        {
            BitmapImage imageBlack = new BitmapImage();
            
                // The key is joined as text, so "music" gives
                // .../CategoryIcons/music-selected.png, and a null key gives -selected.png.
                string path = @"pack://siteoforigin:,,,/Pillars/ECenter/Images/CategoryIcons/" + value + "-selected.png";
                Uri resourceUri = new Uri(path);

                // Before loading, the file's existence is checked by appending the URI's local
                // path to the process's current directory.
                string FileName= System.Environment.CurrentDirectory + resourceUri.LocalPath;
                if (System.IO.File.Exists(FileName) == true) {
                    imageBlack = new BitmapImage(new Uri(path));
                    return imageBlack;
                }

                resourceUri = new Uri(@"pack://siteoforigin:,,,/Pillars/ECenter/Images/CategoryIcons/generic-selected.png");

                FileName= System.Environment.CurrentDirectory  + resourceUri.LocalPath;
                if (System.IO.File.Exists(FileName) == true) {
                    imageBlack = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/Pillars/ECenter/Images/CategoryIcons/generic-selected.png"));
                    return imageBlack;
                }

            // Reached when neither file exists, so the image returned has no source.
            return imageBlack;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)  // from view to viewmodel
        {
            // Only view-model-to-view conversion is supported.
            throw new NotSupportedException();
        }
    }
}
