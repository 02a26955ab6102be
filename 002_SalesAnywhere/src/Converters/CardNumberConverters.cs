/*
 * Two one-way XAML value converters turn a card number into a brand-specific image or colour. Each
 * casts the bound value to a string and classifies it with CardNumberToEnumConverter.Convert. It
 * then switches on the CreditCardType returned and hands back the value held in that brand's
 * property. The properties are plain settable members filled before binding, and ConvertBack only
 * throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SalesAnywhere.Converters
{
    /// <summary>
    /// Card number to the brand's image (App.xaml gives the file name of each brand).
    /// </summary>
    public class CardNumberToImageConverter : IValueConverter
    {
        /// <summary>
        /// Each holds a file name given to ImageSource.FromFile; an unset one stays null.
        /// </summary>
        public string Visa { get; set; }
        public string MasterCard { get; set; }
        public string Amex { get; set; }
        public string Diners { get; set; }
        public string Discover { get; set; }
        public string JCB { get; set; }
        public string NotRecognized { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string becomes null through the cast before it is classified.
            switch (CardNumberToEnumConverter.Convert(value as string))
            {
                case CreditCardType.Visa: return ImageSource.FromFile(Visa);
                case CreditCardType.MasterCard: return ImageSource.FromFile(MasterCard);
                case CreditCardType.Amex: return ImageSource.FromFile(Amex);
                case CreditCardType.Diners: return ImageSource.FromFile(Diners);
                case CreditCardType.Discover: return ImageSource.FromFile(Discover);
                case CreditCardType.JCB: return ImageSource.FromFile(JCB);
                // Any result other than the six named brands falls here, so input that is not
                // recognized still gets an image.
                default: return ImageSource.FromFile(NotRecognized);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Because this throws, the converter suits only bindings that never write back to the
            // source.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Card number to the brand's colour (App.xaml gives the colour of each brand).
    /// </summary>
    public class CardNumberToColorConverter : IValueConverter
    {
        /// <summary>
        /// Color is a struct, so an unset property returns Color's default value rather than null.
        /// </summary>
        public Color Visa { get; set; }
        public Color MasterCard { get; set; }
        public Color Amex { get; set; }
        public Color Diners { get; set; }
        public Color Discover { get; set; }
        public Color JCB { get; set; }
        public Color NotRecognized { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both converters use the same classification, so the image and the colour always
            // agree for one number.
            switch (CardNumberToEnumConverter.Convert(value as string))
            {
                case CreditCardType.Visa: return Visa;
                case CreditCardType.MasterCard: return MasterCard;
                case CreditCardType.Amex: return Amex;
                case CreditCardType.Diners: return Diners;
                case CreditCardType.Discover: return Discover;
                case CreditCardType.JCB: return JCB;
                default: return NotRecognized;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
