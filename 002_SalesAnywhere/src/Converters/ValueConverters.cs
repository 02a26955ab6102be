using System;
using System.Globalization;
using Xamarin.Forms;

namespace SalesAnywhere.Converters
{
    /// <summary>
    /// True when the string is null or empty.
    /// </summary>
    public class StringIsNullToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows a number (the card's CVC) as one '*' per digit.
    /// </summary>
    public class NumberToMaskConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new string('*', (value as string ?? "").Length);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A document's onHold flag as the on-hold caption, or nothing.
    /// </summary>
    public class OnHoldConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool onHold && onHold ? StringResources.lbl_onHold : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
