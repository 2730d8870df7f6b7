using System;
using System.Windows.Data;

namespace DorreVan.Common.Utility.Controls
{
    /// <summary>
    /// This converter takes a value, a minimum and maximum value and tells if an arc is large
    /// for use as the IsLargeArc value in the pie progress bar control.
    /// </summary>
    public class ValueMinMaxToIsLargeArcConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double value = (double)values[0];
            double minimum = (double)values[1];
            double maximum = (double)values[2];

            return value * 2 >= maximum - minimum;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
