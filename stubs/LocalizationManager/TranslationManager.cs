// Stand-in for the LocalizationManager library's TranslationManager, written from RocketSketch's
// callers.
using System;
using System.Globalization;

namespace LocalizationManager
{
    /// <summary>
    /// Keeps the current language and hands out the provider's texts in it.
    /// </summary>
    public class TranslationManager : Singleton<TranslationManager>
    {
        private CultureInfo currentLanguage = CultureInfo.CurrentUICulture;

        public ITranslationProvider TranslationProvider { get; set; }

        /// <summary>
        /// Raised each time CurrentLanguage is set.
        /// </summary>
        public event EventHandler Event;

        public CultureInfo CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                currentLanguage = value;
                var handler = Event;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The provider's text for key in the current language.
        /// </summary>
        public static string CodeBehindTranslate(string key)
        {
            return Instance.TranslationProvider.Translate(key, Instance.CurrentLanguage);
        }
    }
}
