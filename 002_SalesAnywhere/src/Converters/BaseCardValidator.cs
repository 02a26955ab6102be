using System.Text.RegularExpressions;

namespace SalesAnywhere.Converters
{
    /// <summary>
    /// Card brand patterns, matched against the digits typed so far (dashes removed), so a brand is
    /// known from its leading digits.
    /// </summary>
    public class BaseCardValidator
    {
        protected static readonly Regex visaRegex = new Regex("^4[0-9]*$");
        protected static readonly Regex amexRegex = new Regex("^3[47][0-9]*$");
        protected static readonly Regex masterRegex = new Regex("^(5[1-5]|2[2-7])[0-9]*$");
        protected static readonly Regex dinersRegex = new Regex("^3(0[0-5]|[68])[0-9]*$");
        protected static readonly Regex discoverRegex = new Regex("^6(011|5)[0-9]*$");
        protected static readonly Regex jcbRegex = new Regex("^35[0-9]*$");
    }
}
