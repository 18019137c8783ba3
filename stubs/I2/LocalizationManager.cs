// Stand-in for I2 Localization's LocalizationManager: terms read from Resources/I2Languages.json (term -> text).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string> terms;

        // A missing term gives null.
        public static string GetTranslation(string Term)
        {
            // The current language is ignored and each term has one text, unlike I2, which returns
            // the text for the current language.
            terms ??= JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(Resources.Root, "I2Languages.json")));
            return terms.TryGetValue(Term, out var text) ? text : null;
        }
    }
}
