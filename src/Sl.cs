using System.Collections.Generic;
using UnityEngine;

namespace SimpleLocalization.Models
{
    /// <summary>
    /// Localised texts from Resources/Localization/&lt;language&gt;.txt: one Key=Value a line, a plural
    /// value written "one|other", "\n" for a line break. English unless changed.
    /// </summary>
    public static class Sl
    {
        private const string Folder = "Localization/";

        private static readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private static string _language;

        public static bool IsLanguageExist(string language)
        {
            return Resources.Load<TextAsset>(Folder + language) != null;
        }

        public static void ChangeLanguage(string language)
        {
            _language = language;
            _values.Clear();

            var asset = Resources.Load<TextAsset>(Folder + language);
            if (asset == null)
            {
                Debug.LogError("No localization for " + language);
                return;
            }

            foreach (var line in asset.text.Split('\n'))
            {
                var i = line.IndexOf('=');
                if (i > 0)
                    _values[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim().Replace("\\n", "\n");
            }
        }

        /// <summary>
        /// A missing key comes back as is, so the gap shows on screen.
        /// </summary>
        public static string GetValue(string key)
        {
            if (_language == null)
                ChangeLanguage("en");

            string value;
            return _values.TryGetValue(key, out value) ? value : key;
        }

        /// <summary>
        /// The form for n: the first for 1, the second otherwise.
        /// </summary>
        public static string GetValue(string key, int n)
        {
            var forms = GetValue(key).Split('|');
            return forms[n == 1 ? 0 : forms.Length - 1];
        }
    }
}
