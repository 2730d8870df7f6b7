/*
 * WPF value converters for the health and security pillar: text for the internet connection and
 * for backup dates and headers, an image path for the connection kind, a gradient offset, gradient
 * brushes for battery health and storage state, and byte counts written in 1024-based units. Text
 * comes from a new Converters helper's ContentConverter, called with an empty value and a content
 * key as parameter; dates are shown with ToShortDateString. A binding with no value yet passes
 * DependencyProperty.UnsetValue, which several converters turn into an empty string. The two size
 * converters share the units in SpaceConst.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using DorreVan.Common.SystemStatus;
using DorreVan.Common.Utility;

namespace DorreVan.PCHealthSecurity.Lib
{
    #region Internet Connection Enum Converter
    /// <summary>
    /// A multi-value converter: values[0] is the network state and values[1] the connection kind,
    /// in the order the binding lists them.
    /// </summary>
    [ValueConversion(typeof(ConnectionInfo), typeof(string))]
    public class InternetConnectionEnumConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {                
            // Without a network state there is nothing to show, so the result is an empty string.
            if (values[0] != DependencyProperty.UnsetValue)
            {
                Converters converter = new Converters();

                object ConnectionType;
                switch ((NetworkState)values[0])
                {                    
                    // The two unconnected states give their content text without reading
                    // values[1], so the kind may be unset in those cases.
                    case (NetworkState.NO_CONFIG):
                        return converter.ContentConverter.Convert("", targetType, "InternetConnection.NotConfigured", culture);

                    case (NetworkState.NOT_CONNECTED):
                        return converter.ContentConverter.Convert("", targetType, "InternetConnection.NotConnected", culture);

                    default: // NetworkState.Connected
                        // A connected state with no kind yet also gives an empty string rather
                        // than a placeholder text.
                        if (values[1] != DependencyProperty.UnsetValue)
                        {
                            // The enum's content text is looked up with the enum's full name as
                            // parameter; this value is returned after the switch.
                            ConnectionType = converter.EnumConverter.Convert((ConnectionInfo.ConnectionType)values[1], targetType, "ConnectionInfo.ConnectionType", culture);
                        }
                        else
                        {
                            return string.Empty;
                        }
                        
                        break;
                }

                return ConnectionType;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returning null makes the binding one-way.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    #endregion

    #region Connection Type Image Converter
    /// <summary>
    /// Each listed connection kind maps to its own image resource path; any other kind falls to the
    /// default no-connection image.
    /// </summary>
    [ValueConversion(typeof(ConnectionInfo.ConnectionType), typeof(string))]
    public class ConnectionTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a ConnectionInfo.ConnectionType, or the cast throws.
            ConnectionInfo.ConnectionType cdt = (ConnectionInfo.ConnectionType)value;

            switch (cdt)
            {
                case (ConnectionInfo.ConnectionType.BROADBAND):
                    return "pack://siteoforigin:,,,/Pillars/PCHealthSecurity/Resources/internet_ethernet.png";

                case (ConnectionInfo.ConnectionType.NARROWBAND):
                    return "pack://siteoforigin:,,,/Pillars/PCHealthSecurity/Resources/internet_dial_up.png";

                case (ConnectionInfo.ConnectionType.WIRELESS):
                    return "pack://siteoforigin:,,,/Pillars/PCHealthSecurity/Resources/internet_wireless.png";

                // ConnectionType.None 
                default:
                    return "pack://siteoforigin:,,,/Pillars/PCHealthSecurity/Resources/internet_no_connection.png";
            }           
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ConnectionInfo.ConnectionType)value;
        }
    }
    #endregion

    /// <summary>
    /// Turns a number into a gradient offset that starts at 0.5 and rises by 0.01 per unit of the
    /// value.
    /// </summary>
    [ValueConversion(typeof(float), typeof(double))]
    public class GradientPointEndConverter : IValueConverter
    {
        /// <summary>
        /// The offset for a value of zero.
        /// </summary>
        static double stationaryPointEndMin = 0.50;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value) * 0.01 + stationaryPointEndMin;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (float)value;
        }
    }

    #region Last backup date converter
    /// <summary>
    /// The checks run in order: null status, no RunBackup, not configured, configured externally,
    /// last run equal to last success, backup in progress, and otherwise failed.
    /// </summary>
    [ValueConversion(typeof(BackupStatus), typeof(string))]
    public class LastBackupDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BackupStatus bs = (BackupStatus)value;
            Converters converter = new Converters();

            // A null status gives an empty string before any property is read.
            if (bs == null)
            {
                return "";
            }
            else if (bs.RunBackup == null)
            {
                return converter.ContentConverter.Convert("", targetType, "Backup.NoSolution", culture);
            }
            else
            {
                if (bs.Configured)
                {
                    // ConfiguredExternally only counts when Configured is also true; an externally
                    // configured backup gets the Unknown text and no date.
                    if (bs.ConfiguredExternally)
                    {
                        return converter.ContentConverter.Convert("", targetType, "Backup.Unknown", culture);
                    }
                    else if (bs.LastBackupDate == bs.LastSuccessfulBackup)
                    {
                        return bs.LastBackupDate.ToShortDateString();
                    }
                    else if (bs.BackupInProgress)
                    {
                        return bs.LastBackupDate.ToShortDateString();
                    }
                    else
                    {
                        // Reached when the last backup differs from the last success and nothing
                        // is running.
                        return converter.ContentConverter.Convert("", targetType, "Backup.Failed", culture);
                    }
                }
                else
                {
                    // Not configured at all gives the Never text.
                    return converter.ContentConverter.Convert("", targetType, "Backup.Never", culture);
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (BackupStatus)value;
        }
    }
    #endregion

    #region Next Backup Date Converter
    [ValueConversion(typeof(BackupStatus), typeof(string))]
    public class NextBackupDateConverter : IValueConverter
    {
        /// <summary>
        /// Uses the same null and RunBackup checks as LastBackupDateConverter, then shows the next
        /// scheduled date or a text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BackupStatus bs = (BackupStatus)value;
            Converters converter = new Converters();

            if (bs == null)
            {
                return "";
            }
            else if (bs.RunBackup == null)
            {
                return converter.ContentConverter.Convert("", targetType, "Backup.NoSolution", culture);
            }
            else
            {
                // Here ConfiguredExternally is tested before Configured, so it gives the Unknown
                // text even when Configured is false, unlike LastBackupDateConverter.
                if (bs.ConfiguredExternally)
                {
                    return converter.ContentConverter.Convert("", targetType, "Backup.Unknown", culture);
                }
                else if (bs.Configured && bs.NextScheduledBackup != System.DateTime.MinValue)
                {
                    return bs.NextScheduledBackup.ToShortDateString();
                }
                else
                {
                    // Covers both the unconfigured case and a configured backup with no scheduled
                    // date.
                    return converter.ContentConverter.Convert("", targetType, "Backup.NotSet", culture);
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (BackupStatus)value;
        }
    }
    #endregion

    #region Backup L2 Header Converter
    [ValueConversion(typeof(BackupStatus), typeof(string))]
    public class BackupL2HeaderConverter : IValueConverter
    {
        /// <summary>
        /// Builds the header from a last-backup part and a next-backup part joined by ", ", for
        /// example "&lt;LastBackupLabel&gt; &lt;date&gt;, &lt;NextBackupLabel&gt;
        /// &lt;NotSet.L2Text&gt;", using the L2Text variants of the content keys.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BackupStatus bs = (BackupStatus)value;
            Converters converter = new Converters();

            if (bs == null)
            {
                return "";
            }
            else if (bs.RunBackup == null)
            {
                return converter.ContentConverter.Convert("", targetType, "Backup.NoSolution.L2Text", culture);
            }
            else
            {
                // The nesting matches LastBackupDateConverter: Configured first, then
                // ConfiguredExternally.
                if (bs.Configured)
                {
                    if (bs.ConfiguredExternally)
                    {
                        return converter.ContentConverter.Convert("", targetType, "Backup.Unknown.L2Text", culture);
                    }
                    else 
                    {   
                        string result;
                        // Same choice as LastBackupDateConverter: equal dates or a run in progress
                        // show the last backup date, anything else the failed text.
                        if (bs.LastBackupDate == bs.LastSuccessfulBackup)
                        {
                            result = converter.ContentConverter.Convert("", targetType, "Backup.LastBackupLabel", culture) + " " + bs.LastBackupDate.ToShortDateString();
                        }
                        else if (bs.BackupInProgress)
                        {
                            result = converter.ContentConverter.Convert("", targetType, "Backup.LastBackupLabel", culture) + " " + bs.LastBackupDate.ToShortDateString();
                        }
                        else
                        {
                            result = converter.ContentConverter.Convert("", targetType, "Backup.LastBackupLabel", culture) + " " + converter.ContentConverter.Convert("", targetType, "Backup.Failed.L2Text", culture);
                        }

                        // The next part is always added for a locally configured backup, either
                        // the scheduled date or the NotSet text when it is DateTime.MinValue.
                        if (bs.NextScheduledBackup != System.DateTime.MinValue)
                        {
                            result = result + ", " + converter.ContentConverter.Convert("", targetType, "Backup.NextBackupLabel", culture) + " " + bs.NextScheduledBackup.ToShortDateString();
                        }
                        else
                        {
                            result = result + ", " + converter.ContentConverter.Convert("", targetType, "Backup.NextBackupLabel", culture) + " " + converter.ContentConverter.Convert("", targetType, "Backup.NotSet.L2Text", culture);
                        }

                        return result;                        
                    }
                }
                else
                {
                    // An unconfigured backup gets the Never and NotSet texts joined the same way,
                    // with no labels.
                    return converter.ContentConverter.Convert("", targetType, "Backup.Never.L2Text", culture) + ", " + converter.ContentConverter.Convert("", targetType, "Backup.NotSet.L2Text", culture);
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (BackupStatus)value;
        }
    }
    #endregion

    #region  Battery BottomFill MainColor Setter
    /// <summary>
    /// A gradient running straight down the element's bounding box, from offset 0 at the top to 0.7
    /// at seventy percent of the height; below that the 0.7 colour carries on to the bottom. Each
    /// listed health value has its own two stops; null or an unlisted value gives a brush with no
    /// stops.
    /// </summary>
    [ValueConversion(typeof(BatteryHealth), typeof(SolidColorBrush))]
    public class FillBottomFillMainColorSetter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            LinearGradientBrush fillBottomFillMainColor = new LinearGradientBrush();
            fillBottomFillMainColor.StartPoint = new System.Windows.Point(0, 0);
            fillBottomFillMainColor.EndPoint = new System.Windows.Point(0, 1);
            if (value != null)
            {
                BatteryHealth bh = (BatteryHealth)value;

                if (bh == BatteryHealth.REPLACE)
                {
                    GradientStopCollection LGBColorCollection1 = new GradientStopCollection();

                    // The 0.7 stop is added before the 0 stop; each stop is placed by its offset,
                    // not by the order it is added.
                    LGBColorCollection1.Add(new GradientStop(Color.FromScRgb(1, 0.446f, 0, 0), 0.7));
                    LGBColorCollection1.Add(new GradientStop(Color.FromScRgb(1, 1, 0, 0), 0));

                    fillBottomFillMainColor.GradientStops = LGBColorCollection1;
                    
                }
                else if (bh == BatteryHealth.FAIR)
                {
                    GradientStopCollection LGBColorCollection2 = new GradientStopCollection();
                    LGBColorCollection2.Add(new GradientStop(Color.FromScRgb(1, 0.564f, 0.423f, 0), 0.7));
                    LGBColorCollection2.Add(new GradientStop(Color.FromScRgb(1, 1, 0.75f, 0), 0));

                    fillBottomFillMainColor.GradientStops = LGBColorCollection2;
                }              
                else if (bh == BatteryHealth.OK)
                {
                    GradientStopCollection LGBColorCollection3 = new GradientStopCollection();
                    LGBColorCollection3.Add(new GradientStop(Color.FromRgb(39, 183, 0), 0.7));
                    LGBColorCollection3.Add(new GradientStop(Color.FromRgb(188, 255, 112), 0));

                    fillBottomFillMainColor.GradientStops = LGBColorCollection3;
                }
            }
            return fillBottomFillMainColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (SpaceStatus)value;
        }
    }
    #endregion

    #region  Battery Fill Top Color Setter
    [ValueConversion(typeof(BatteryHealth), typeof(SolidColorBrush))]
    public class FillTopColorSetter : IValueConverter
    {
        /// <summary>
        /// Same health cases as FillBottomFillMainColorSetter, but the gradient runs diagonally
        /// from (0.3, 0.3) to (2, 2), far past the bounding box.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            LinearGradientBrush fillBottomFillMainColor = new LinearGradientBrush();
            // The gradient axis is 1.7 long on each axis, so the box's far corner sits at offset
            // (1 − 0.3) / 1.7 ≈ 0.41. The 0.7 stop lies outside the box and the element shows only
            // the first part of the blend, with the first stop's colour carrying on above and left
            // of (0.3, 0.3).
            fillBottomFillMainColor.StartPoint = new System.Windows.Point(0.3, 0.3);
            fillBottomFillMainColor.EndPoint = new System.Windows.Point(2, 2);
            if (value != null)
            {
                BatteryHealth bh = (BatteryHealth)value;

                if (bh == BatteryHealth.REPLACE)
                {
                    GradientStopCollection LGBColorCollection1 = new GradientStopCollection();

                    LGBColorCollection1.Add(new GradientStop(Color.FromScRgb(1, 0.12298028f, 0, 0), 0.7));
                    LGBColorCollection1.Add(new GradientStop(Color.FromScRgb(1, 1, 0.04430592f, 0.04430592f), 0));

                    fillBottomFillMainColor.GradientStops = LGBColorCollection1;

                }
                else if (bh == BatteryHealth.FAIR)
                {
                    GradientStopCollection LGBColorCollection2 = new GradientStopCollection();
                    LGBColorCollection2.Add(new GradientStop(Color.FromScRgb(1, 0.386f, 0.2895f, 0), 0.7));
                    LGBColorCollection2.Add(new GradientStop(Color.FromScRgb(1, 1, 0.80031997f, 0.03999996f), 0));

                    fillBottomFillMainColor.GradientStops = LGBColorCollection2;
                }
                else if (bh == BatteryHealth.OK)
                {
                    GradientStopCollection LGBColorCollection3 = new GradientStopCollection();
                    LGBColorCollection3.Add(new GradientStop(Color.FromRgb(39, 130, 0), 0.7));
                    LGBColorCollection3.Add(new GradientStop(Color.FromRgb(183, 255, 95), 0));

                    fillBottomFillMainColor.GradientStops = LGBColorCollection3;
                }
            }
            return fillBottomFillMainColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (SpaceStatus)value;
        }
    }
    #endregion

    #region Space Constants
    /// <summary>
    /// Binary units: KB is 1024, MB 1,048,576, GB 1,073,741,824 and TB 1,099,511,627,776, all
    /// within long.
    /// </summary>
    public class SpaceConst
    {
        public const long KB = 1024;
        public const long MB = KB * KB;
        public const long GB = MB * KB;
        public const long TB = GB * KB;
    }
    #endregion
   
    #region Capacity Converter
    [ValueConversion(typeof(long), typeof(string))]
    public class CapacityConverter : IValueConverter
    {
        /// <summary>
        /// Picks the largest unit the value reaches, divides by it and formats with N2, which gives
        /// two decimals and group separators. Worked: 1536 gives "1.50 KB", 1,073,741,824 gives
        /// "1.00 GB", 500 gives "500.00 Bytes".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An unset binding value gives an empty string instead of a size.
            if (value != DependencyProperty.UnsetValue)
            {
                // Converted to double so the division keeps decimals; a long or int byte count
                // both work.
                double doubleValue = System.Convert.ToDouble(value);

                if (doubleValue >= SpaceConst.TB)
                {
                    double TBValue = (doubleValue / SpaceConst.TB);
                    return TBValue.ToString("N2") + " TB";
                }
                else if (doubleValue >= SpaceConst.GB)
                {
                    double GBValue = (doubleValue / SpaceConst.GB);
                    return GBValue.ToString("N2") + " GB";
                }
                else if (doubleValue >= SpaceConst.MB)
                {
                    double MBValue = (doubleValue / SpaceConst.MB);
                    return MBValue.ToString("N2") + " MB";
                }
                else if (doubleValue >= SpaceConst.KB)
                {
                    double KBValue = (doubleValue / SpaceConst.KB);
                    return KBValue.ToString("N2") + " KB";
                }
                else
                {
                    return doubleValue.ToString("N2") + " Bytes";
                }                                
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returning null makes the binding one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    #endregion

    #region Storage Color Setter
    [ValueConversion(typeof(SpaceStatus), typeof(SolidColorBrush))]
    public class StorageColorSetter : IValueConverter
    {        
        /// <summary>
        /// A vertical gradient like the battery brushes, with two stops for each of CRITICAL, LOW
        /// and OK.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            LinearGradientBrush fillBottomFillMainColor = new LinearGradientBrush();
            fillBottomFillMainColor.StartPoint = new System.Windows.Point(0, 0);
            fillBottomFillMainColor.EndPoint = new System.Windows.Point(0, 1);
            if (value != null)
            {
                SpaceStatus ss = (SpaceStatus)value;
                if (ss == SpaceStatus.CRITICAL)
                {
                    GradientStopCollection LGBColorCollection1 = new GradientStopCollection();

                    LGBColorCollection1.Add(new GradientStop(Color.FromRgb(225, 0, 0), 0.7));
                    LGBColorCollection1.Add(new GradientStop(Color.FromRgb(113, 0, 0), 0));

                    fillBottomFillMainColor.GradientStops = LGBColorCollection1;
                }
                else if (ss == SpaceStatus.LOW)
                {
                    GradientStopCollection LGBColorCollection2 = new GradientStopCollection();

                    LGBColorCollection2.Add(new GradientStop(Color.FromRgb(233, 205, 0), 0.7));
                    LGBColorCollection2.Add(new GradientStop(Color.FromRgb(127, 104, 0), 0));

                    fillBottomFillMainColor.GradientStops = LGBColorCollection2;
                }
                else if (ss == SpaceStatus.OK)
                {
                    GradientStopCollection LGBColorCollection3 = new GradientStopCollection();
                    LGBColorCollection3.Add(new GradientStop(Color.FromRgb(65, 193, 0), 0.7));
                    LGBColorCollection3.Add(new GradientStop(Color.FromRgb(0, 87, 0), 0));

                    fillBottomFillMainColor.GradientStops = LGBColorCollection3;
                }
                else
                {
                    GradientStopCollection LGBColorCollection4 = new GradientStopCollection();
                    LGBColorCollection4.Add(new GradientStop(Color.FromRgb(65, 193, 0), 0.7));
                    LGBColorCollection4.Add(new GradientStop(Color.FromRgb(0, 87, 0), 0));

                    fillBottomFillMainColor.GradientStops = LGBColorCollection4;
                }
            }
            return fillBottomFillMainColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (SpaceStatus)value;
        }
    }
    #endregion

    #region Storage L2 Header
    [ValueConversion(typeof(long), typeof(string))]
    public class L2StorageHeaderText : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the drive letter and values[1] the available byte count; both must be set,
        /// or the result is an empty string.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
            {
                Converters converter = new Converters();

                string driveLetter = System.Convert.ToString(values[0]);
                double available = System.Convert.ToDouble(values[1]);
                
                string valueText;
                // Same unit steps as CapacityConverter, so the two keep the same output if they
                // change together. Worked: 5,368,709,120 bytes reaches GB and gives "5.00 GB".
                if (available >= SpaceConst.TB)
                {
                    double TBValue = (available / SpaceConst.TB);
                    valueText = TBValue.ToString("N2") + " TB";
                }
                else if (available >= SpaceConst.GB)
                {
                    double GBValue = (available / SpaceConst.GB);
                    valueText = GBValue.ToString("N2") + " GB";
                }
                else if (available >= SpaceConst.MB)
                {
                    double MBValue = (available / SpaceConst.MB);
                    valueText = MBValue.ToString("N2") + " MB";
                }
                else if (available >= SpaceConst.KB)
                {
                    double KBValue = (available / SpaceConst.KB);
                    valueText = KBValue.ToString("N2") + " KB";
                }
                else
                {
                    valueText = available.ToString("N2") + " Bytes";
                }

                // Worked: drive "E" with 5,368,709,120 bytes gives the DriveTag text followed by "
                // E (5.00 GB)".
                return converter.ContentConverter.Convert("", targetType, "SystemStorage.DriveTag", culture).ToString() + " " + driveLetter + " (" + valueText + ")";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returning null makes the binding one-way.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    #endregion
}
