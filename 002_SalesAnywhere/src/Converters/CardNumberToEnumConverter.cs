/*
 * Classifies a card number into a CreditCardType by testing it against the brand patterns
 * inherited from BaseCardValidator in a fixed order. The first pattern that matches decides the
 * result, and null or unmatched input gives NotRecognized.
 */
using System;
using Xamarin.Forms;

namespace SalesAnywhere.Converters
{
    public enum CreditCardType
    {
        Visa, MasterCard,
        Amex, Diners, Discover, JCB,
        NotRecognized
    };
    public class CardNumberToEnumConverter : BaseCardValidator
    {
        public static CreditCardType Convert(string value) {
            if (value == null)
                return CreditCardType.NotRecognized;

            // Only hyphens are removed, so spaces or other separators stay in the text every
            // pattern is tested against.
            var strippedCardNumber = value.ToString().Replace("-", string.Empty);
            // The checks run in this order and the first match wins, so input that several
            // patterns accept gets the earlier brand.
            if (visaRegex.IsMatch(strippedCardNumber))
                return CreditCardType.Visa;
            if (amexRegex.IsMatch(strippedCardNumber))
                return CreditCardType.Amex;
            if (masterRegex.IsMatch(strippedCardNumber))
                return CreditCardType.MasterCard;
            if (dinersRegex.IsMatch(strippedCardNumber))
                return CreditCardType.Diners;
            if (discoverRegex.IsMatch(strippedCardNumber))
                return CreditCardType.Discover;
            if (jcbRegex.IsMatch(strippedCardNumber))
                return CreditCardType.JCB;

            return CreditCardType.NotRecognized;
        }
    }
}
