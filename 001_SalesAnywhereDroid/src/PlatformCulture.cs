using System;

namespace SalesAnywhere.Droid
{
  /// <summary>
  /// Splits a platform culture string such as "gsw-CH" (or Android's "gsw_CH") so that its
  /// language part can be tried as a fallback culture.
  /// </summary>
  public class PlatformCulture
  {
    public PlatformCulture(string platformCultureString)
    {
      var platformString = platformCultureString.Replace("_", "-");
      var dashIndex = platformString.IndexOf("-", StringComparison.Ordinal);
      LanguageCode = dashIndex > 0 ? platformString.Substring(0, dashIndex) : platformString;
    }

    public string LanguageCode { get; private set; }
  }
}
