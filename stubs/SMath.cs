// Stand-in for the host program's SDK (SMath.Manager, SMath.Math, SMath.Math.Numeric), which no
// registry serves: only the types and members that this library's files use, so that it builds
// and runs outside the host.
using System.Globalization;

namespace SMath.Manager
{
    public class SessionOptions
    {
        /// <summary>Interface language as a three-letter upper-case code (ENG, DEU, RUS, ...)</summary>
        public string Lang3Letter { get; set; }
    }

    public class AppSettings
    {
        /// <summary>Fills session with the options of the current session; the interface language
        /// is that of the current UI culture.</summary>
        public static void Load(ref SessionOptions session)
        {
            session = new SessionOptions
            {
                Lang3Letter = CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName.ToUpperInvariant()
            };
        }
    }
}

namespace SMath.Math
{
    public class Term { }

    public class TermInfo { }

    public class Entry { }

    public class Store { }
}

namespace SMath.Math.Numeric
{
    public class TNumber { }
}
