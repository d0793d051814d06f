// Stand-in for I2 Localization's LocalizationManager (library, rebuilt): terms and translations from Assets/I2/Languages.json.
//
// Languages.json (read lazily from <AppContext.BaseDirectory>/Assets/I2/Languages.json; no file means no terms):
//   { "languages": ["English", "French"],
//     "terms": { "Category/term.key": ["English text", "French text"], ... } }
// Each term's array holds one translation per language, in the order of "languages"; a missing, null or
// empty entry means no translation. A term's category is the part before its last '/', or "" for none.
// The current language starts as the first language.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();

        private static List<string> _languages;
        private static List<string> _termNames;
        private static Dictionary<string, string[]> _terms;
        private static int _languageIndex;

        public static string CurrentLanguage
        {
            get
            {
                Load();
                return _languageIndex < _languages.Count ? _languages[_languageIndex] : string.Empty;
            }
            set
            {
                Load();
                var index = _languages.IndexOf(value);
                if (index < 0 || index == _languageIndex) return;
                _languageIndex = index;
                LocalizeAll();
            }
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            Load();
            return new List<string>(_languages);
        }

        public static List<string> GetCategories()
        {
            Load();
            var categories = new List<string>();
            foreach (var term in _termNames)
            {
                var category = GetCategory(term);
                if (!categories.Contains(category)) categories.Add(category);
            }

            return categories;
        }

        public static List<string> GetTermsList(string Category = null)
        {
            Load();
            return Category == null ? new List<string>(_termNames) : _termNames.FindAll(term => GetCategory(term) == Category);
        }

        // The term's text in the current language, or null when the term or its translation is missing.
        public static string GetTranslation(string Term)
        {
            Load();
            if (Term == null || !_terms.TryGetValue(Term, out var translations) || _languageIndex >= translations.Length)
                return null;
            var translation = translations[_languageIndex];
            return string.IsNullOrEmpty(translation) ? null : translation;
        }

        public static string GetTermTranslation(string Term) => GetTranslation(Term);

        // Force re-localizes every enabled Localize; without it only those last localized in another language.
        public static void LocalizeAll(bool Force = false)
        {
            foreach (var localize in Localize.Live.ToArray())
            {
                if (localize != null) localize.OnLocalize(Force);
            }
        }

        private static string GetCategory(string term)
        {
            var slash = term.LastIndexOf('/');
            return slash < 0 ? string.Empty : term.Substring(0, slash);
        }

        private static void Load()
        {
            if (_terms != null) return;
            _languages = new List<string>();
            _termNames = new List<string>();
            _terms = new Dictionary<string, string[]>();

            var path = Path.Combine(AppContext.BaseDirectory, "Assets", "I2", "Languages.json");
            if (!File.Exists(path)) return;

            using var document = JsonDocument.Parse(File.ReadAllText(path));
            var root = document.RootElement;
            if (root.TryGetProperty("languages", out var languages))
            {
                foreach (var language in languages.EnumerateArray()) _languages.Add(language.GetString());
            }

            if (root.TryGetProperty("terms", out var terms))
            {
                foreach (var term in terms.EnumerateObject())
                {
                    var translations = new List<string>();
                    foreach (var translation in term.Value.EnumerateArray())
                    {
                        translations.Add(translation.ValueKind == JsonValueKind.String ? translation.GetString() : null);
                    }

                    if (!_terms.ContainsKey(term.Name)) _termNames.Add(term.Name);
                    _terms[term.Name] = translations.ToArray();
                }
            }
        }
    }
}
