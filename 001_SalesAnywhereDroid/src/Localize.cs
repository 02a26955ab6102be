using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Java.Util;
using SalesAnywhere.Droid;
using SalesAnywhere.Model.Functional;

namespace SalesAnywhere.Droid
{

  public class Localize : ILocalize
  {
    /// <summary>
    /// Sets both formatting culture and resource lookup culture for the current thread only.
    /// </summary>
    public void SetLocale(CultureInfo ci)
    {
      Thread.CurrentThread.CurrentCulture = ci;
      Thread.CurrentThread.CurrentUICulture = ci;
    }

    /// <summary>
    /// Maps the Android default locale to a .NET culture, falling back first to the bare language
    /// code and then to English.
    /// </summary>
    public CultureInfo GetCurrentCultureInfo()
    {
      var netLanguage = "en";
      var androidLocale = Locale.Default;

      // Android uses underscores, as in "en_US", while .NET expects "en-US".
      netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));

      CultureInfo ci = null;
      // Chinese locales with script parts, such as "zh-Hant-TW", are reduced to the script-only
      // culture .NET accepts.
      if (netLanguage.Count(f => f == '-') > 1 && netLanguage.Contains("zh"))
      {
        if (netLanguage.Contains("Hant"))
        {
          netLanguage = "zh-Hant";
        }
        if (netLanguage.Contains("Hans"))
        {
          netLanguage = "zh-Hans";
        }
      }

      try
      {
        ci = new CultureInfo(netLanguage);
      }
      catch (CultureNotFoundException)
      {
        try
        {
          // get the 2 letter culture code
          var platCult = new PlatformCulture(netLanguage);
          // fallback language
          var fallBack = ToDotnetFallbackLanguage(platCult);

          ci = new CultureInfo(fallBack);
        }
        catch (CultureNotFoundException)
        {
          // if that doesn't happen, move to the fallback locale of English
          ci = new CultureInfo("en");
        }
      }
      return ci;
    }

    /// <summary>
    /// Rewrites Android locale codes that .NET does not know or spells differently; all others pass
    /// through unchanged.
    /// </summary>
    string AndroidToDotnetLanguage(string androidLanguage)
    {
      var netLanguage = androidLanguage;

      switch (androidLanguage)
      {
        case "ms-BN":   // "Malaysian (Brunei)" not supported .NET culture
        case "ms-MY":   // "Malaysian (Malaysia)" not supported .NET culture
        case "ms-SG":   // "Malaysian (Singapore)" not supported .NET culture
          netLanguage = "ms"; // closest supported
          break;
        case "in-ID":   // "Indonesian (Indonesia)" has different code in  .NET
          netLanguage = "id-ID"; // correct code for .NET
          break;
        case "gsw-CH":  // "Schwiizertüütsch (Swiss German)" not supported .NET culture
          netLanguage = "de-CH"; // closest supported
          break;
      }

      return netLanguage;
    }

    /// <summary>
    /// Builds the second-try culture from the language part only, except Swiss German, which maps
    /// to "de-CH".
    /// </summary>
    string ToDotnetFallbackLanguage(PlatformCulture platCulture)
    {
      var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

      switch (platCulture.LanguageCode)
      {
        case "gsw":
          netLanguage = "de-CH"; // equivalent to German (Switzerland) for this dot net language, but correct for Samsung as "Schwiizertüütsch"
          break;
      }

      return netLanguage;
    }
  }
}
