using System;
using System.Globalization;
using System.Windows.Data;

namespace DorreVan.Common.Utility
{
    /// <summary>
    /// The converters that give a pillar's texts (PillarContent.Current); the converter parameter
    /// is the text's dotted key.
    /// </summary>
    public class Converters
    {
        private static readonly IValueConverter contentConverter = new TextConverter((text, value) => text);
        private static readonly IValueConverter stringFormatConverter = new TextConverter((text, value) => string.Format(text, value));
        private static readonly IValueConverter enumConverter = new EnumTextConverter();

        /// <summary>The text under the key.</summary>
        public IValueConverter ContentConverter
        {
            get { return contentConverter; }
        }

        /// <summary>The text under the key with the value put in its {0}.</summary>
        public IValueConverter StringFormatConverter
        {
            get { return stringFormatConverter; }
        }

        /// <summary>The text under the key followed by the value's name: key "ConnectionInfo.ConnectionType" and BROADBAND read "ConnectionInfo.ConnectionType.BROADBAND".</summary>
        public IValueConverter EnumConverter
        {
            get { return enumConverter; }
        }

        private class TextConverter : IValueConverter
        {
            private readonly Func<string, object, string> format;

            public TextConverter(Func<string, object, string> format)
            {
                this.format = format;
            }

            public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return format(PillarContent.Current.GetNodeValue((string)parameter), value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        private class EnumTextConverter : TextConverter
        {
            public EnumTextConverter()
                : base((text, value) => text)
            {
            }

            public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return base.Convert(value, targetType, parameter + "." + value, culture);
            }
        }
    }
}
