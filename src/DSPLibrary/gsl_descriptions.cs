/*
 * Loads a string-to-string table of descriptions from a JSON resource embedded in the running
 * assembly, chosen by the three-letter language of the SMath session settings, and answers lookups
 * from it. The table is built once, when the class is first used, and `get` falls back to the
 * table's "no_description" entry, or an empty string, for unknown keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

namespace DSPLibrary
{
    public class gsl_descriptions
    {
        
        /// <summary>
        /// Filled once by `_initializer` on first use of the class and only read afterwards.
        /// </summary>
        private static Dictionary<string, string> items = _initializer();
        private static string _no_description;

        private static Dictionary<string, string> _initializer()
        {
            string filename;
            Stream s;
            string[] resourceNames;
            string locale;

            SMath.Manager.SessionOptions session = null;
            new SMath.Manager.AppSettings();
            // `session` starts as null and is read for `Lang3Letter` below, so this call must
            // assign it through the ref parameter.
            SMath.Manager.AppSettings.Load(ref session);

            resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            locale = session.Lang3Letter;

            /* look for resource for current locale (e.g. descriptions.ENG.json) */
            filename = string.Format("descriptions.{0}.json", locale);
            // Exact, case-sensitive match against the manifest resource names; for example, locale
            // ENG looks for "descriptions.ENG.json".
            if (resourceNames.Contains(filename))
            {
                s = Assembly.GetExecutingAssembly().GetManifestResourceStream(filename);
                if (s == null)
                {
                    return new Dictionary<string, string>();
                }
                else
                {
                    using StreamReader reader = new StreamReader(s);
                    return TinyJson.JSONParser.FromJson<Dictionary<string, string>>(reader.ReadToEnd());
                }
            }

            /* if there is no locale specific match try English (actual name "descriptions.ENG.json") */
            filename = "descriptions.ENG.json";
            // When the locale is already ENG, this repeats the failed check above and falls
            // through to the empty dictionary.
            if (resourceNames.Contains(filename))
            {
                s = Assembly.GetExecutingAssembly().GetManifestResourceStream(filename);
                if (s == null)
                {
                    return new Dictionary<string, string>();
                }
                else
                {
                    using StreamReader reader = new StreamReader(s);
                    return TinyJson.JSONParser.FromJson<Dictionary<string, string>>(reader.ReadToEnd());
                }
            }

            /* if there is no English resource either return an empty dictionary */
            return new Dictionary<string, string>();
        }

        public static string get(string key)
        {
            // Null means the fallback has not been computed yet; once set, even to "", it is not
            // looked up again.
            if (_no_description == null)
            {
                _no_description = items.ContainsKey("no_description") ? items["no_description"] : "";
            }
            // With an empty table, every key returns the fallback.
            return (items.Count > 0 && items.ContainsKey(key)) ? items[key] : _no_description;
        }
    }
}
