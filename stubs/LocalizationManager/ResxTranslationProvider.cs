// Stand-in for the LocalizationManager library's ResxTranslationProvider, written from
// RocketSketch's callers.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace LocalizationManager
{
    /// <summary>
    /// Reads texts from the resources named baseName in assembly, with their satellite assemblies.
    /// </summary>
    public class ResxTranslationProvider : ITranslationProvider
    {
        /// <summary>
        /// The culture the neutral texts are written in.
        /// </summary>
        private static readonly CultureInfo NeutralLanguage = new CultureInfo("en-US");

        private readonly ResourceManager resourceManager;

        public ResxTranslationProvider(string baseName, Assembly assembly)
        {
            resourceManager = new ResourceManager(baseName, assembly);
        }

        public string Translate(string key, CultureInfo culture)
        {
            return resourceManager.GetString(key, culture);
        }

        public IEnumerable<CultureInfo> Languages
        {
            get
            {
                var languages = new List<CultureInfo> { NeutralLanguage };
                foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
                {
                    // Without tryParents only a culture with texts of its own gives a set.
                    if (!culture.Equals(CultureInfo.InvariantCulture) && !culture.Equals(NeutralLanguage)
                        && resourceManager.GetResourceSet(culture, true, false) != null)
                        languages.Add(culture);
                }
                return languages;
            }
        }
    }
}
