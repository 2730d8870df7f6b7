using System;
using System.Windows;
using System.Windows.Data;

namespace DorreVan.Common.Utility.Controls
{
    /// <summary>
    /// This converter takes a value, a minimum and maximum value and returns the x-y coordinates
    /// to use as the Point parameter for a pie progress bar control.
    /// </summary>
    public class ValueMinMaxToPointConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double value = (double)values[0];
            double minimum = (double)values[1];
            double maximum = (double)values[2];

            double angle = value / (maximum - minimum) * 360;

            if (angle == 360)
            {
                angle = 359.999;
            }

            angle -= 90;
            angle *= (Math.PI / 180);

            double xPos = 10 + 10 * Math.Cos(angle);
            double yPos = 10 + 10 * Math.Sin(angle);

            return new Point(xPos, yPos);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
