using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SalesAnywhere
{
    /// <summary>
    /// {i18n:Translate key} in XAML, and new TranslateExtension { Text = key }.ProvideValue(null) in code:
    /// the text of the key in StringResources for the current language, or the key itself when there is none.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public static CultureInfo Culture { get; set; }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            return StringResources.ResourceManager.GetString(Text, Culture) ?? Text;
        }
    }
}
