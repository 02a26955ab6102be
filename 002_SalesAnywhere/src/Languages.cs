/*
 * Keeps a fixed table of four interface languages and the one currently selected. SetLanguage
 * pushes the chosen culture to TranslateExtension and StringResources and records it as Current.
 */
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace SalesAnywhere
{
    public class Language
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public CultureInfo Culture { get; set; }
    }

    public static class Languages
    {
        /// <summary>
        /// Each ID equals the entry's array position. Names are read once during class
        /// initialization, so later changes to StringResources.Culture do not update them.
        /// </summary>
        static Language[] supportLanguages = new Language[]
        {
            new Language()
            {
                ID = 0,
                Name = StringResources.lang_en_us,
                Culture = new CultureInfo("en-US")
            },
            new Language()
            {
                ID = 1,
                Name = StringResources.lang_ko,
                Culture = new CultureInfo("ko-KR")
            },
            new Language()
            {
                ID = 2,
                Name = StringResources.lang_zh_hant,
                Culture = new CultureInfo("zh-Hant")
            },
            new Language()
            {
                ID = 3,
                Name = StringResources.lang_zh_hans,
                Culture = new CultureInfo("zh-Hans")
            },
        };

        static int defaultIndex = 0;

        /// <summary>
        /// Static initializers run in textual order, so supportLanguages must be declared above
        /// this line. Index 0 selects en-US.
        /// </summary>
        static Language _default = supportLanguages[defaultIndex];
        static Language current = _default;

        public static Language Current
        {
            get { return current; }
        }

        public static List<Language> SupportedLanguages
        {
            // A new list is built on every call, so changing the list leaves the array intact, but
            // the Language objects themselves are shared.
            get { return supportLanguages.ToList(); }
        }

        public static void SetLanguage(Language lang)
        {
            // A null lang throws here, before current changes.
            TranslateExtension.Culture = lang.Culture;

            current = lang;
            StringResources.Culture = lang.Culture;
        }

        public static void SetDefaultLanguage()
        {
            SetLanguage(_default);
        }
    }
}
