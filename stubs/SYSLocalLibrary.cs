// Stand-in for SYSLocalLibrary (the maker's localisation library, not served): ClassResourceManager
// reads the program's UI strings from a UTF-8 text file.
// Format: "[code]" starts the section of a language (code as AppSettings.AppLanguage holds it, e.g. en-US);
// "KEY=value" lines follow (the first '=' splits; "\n" in a value is a line break);
// blank lines and lines starting with '#' are ignored.
// Lookup: the section named lang (any case), else one with the same two-letter prefix, else the
// file's first section; a key missing there is taken from the first section, else "".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace SYSLocalLibrary
{
    public class ClassResourceManager
    {
        private readonly string m_strStringsFilePath;

        /// <summary>Sections in file order: language code and its strings. Read once, on first use.</summary>
        private readonly Lazy<List<KeyValuePair<string, Dictionary<string, string>>>> m_Sections;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ClassResourceManager(string stringsFilePath)
        {
            m_strStringsFilePath = stringsFilePath;
            m_Sections = new Lazy<List<KeyValuePair<string, Dictionary<string, string>>>>(Load, LazyThreadSafetyMode.ExecutionAndPublication);
        }

        /// <summary>The string stored under key for the language lang ("" when none).</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetString(string key, string lang)
        {
            List<KeyValuePair<string, Dictionary<string, string>>> sections = m_Sections.Value;
            if (sections.Count == 0) return "";
            string code = lang ?? "";
            Dictionary<string, string> section = sections.FirstOrDefault(s => string.Equals(s.Key, code, StringComparison.OrdinalIgnoreCase)).Value;
            if (section == null && code.Length >= 2)
                section = sections.FirstOrDefault(s => s.Key.Length >= 2 && string.Compare(s.Key, 0, code, 0, 2, StringComparison.OrdinalIgnoreCase) == 0).Value;
            string value;
            if (section != null && section.TryGetValue(key, out value)) return value;
            return sections[0].Value.TryGetValue(key, out value) ? value : "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<KeyValuePair<string, Dictionary<string, string>>> Load()
        {
            List<KeyValuePair<string, Dictionary<string, string>>> sections = new List<KeyValuePair<string, Dictionary<string, string>>>();
            Dictionary<string, string> current = null;
            foreach (string rawLine in File.ReadAllLines(m_strStringsFilePath, Encoding.UTF8))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = new Dictionary<string, string>(StringComparer.Ordinal);
                    sections.Add(new KeyValuePair<string, Dictionary<string, string>>(line.Substring(1, line.Length - 2).Trim(), current));
                    continue;
                }
                int split = rawLine.IndexOf('=');
                if (current == null || split <= 0) continue;
                current[rawLine.Substring(0, split).Trim()] = rawLine.Substring(split + 1).Replace("\\n", "\n");
            }
            return sections;
        }
    }
}
