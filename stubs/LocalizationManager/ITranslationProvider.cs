// Stand-in for the LocalizationManager library's translation provider interface, written from
// RocketSketch's callers.
using System.Collections.Generic;
using System.Globalization;

namespace LocalizationManager
{
    public interface ITranslationProvider
    {
        /// <summary>
        /// The text for key in the given culture, or null when there is none.
        /// </summary>
        string Translate(string key, CultureInfo culture);

        /// <summary>
        /// The cultures the provider has texts for.
        /// </summary>
        IEnumerable<CultureInfo> Languages { get; }
    }
}
