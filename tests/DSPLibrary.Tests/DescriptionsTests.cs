/*
 * Looks up descriptions by key under a chosen UI culture: the helper sets the culture, loads the
 * library into its own collectible load context, calls get through reflection, then restores the
 * culture and unloads the context.
 */
using System.Globalization;
using System.Runtime.Loader;
using Xunit;

namespace DSPLibrary.Tests
{
    public class DescriptionsTests
    {
        private const string NoDescription = "No description available.";

        // The map is built once per load of the assembly, so each call loads DSPLibrary afresh.
        private static string Get(string culture, string key)
        {
            CultureInfo saved = CultureInfo.CurrentUICulture;
            AssemblyLoadContext context = new AssemblyLoadContext(culture, isCollectible: true);
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo(culture);
                // The copy loaded here is a distinct type from the referenced gsl_descriptions, so
                // its get method must be reached by name through reflection.
                var assembly = context.LoadFromAssemblyPath(typeof(gsl_descriptions).Assembly.Location);
                var get = assembly.GetType("DSPLibrary.gsl_descriptions").GetMethod("get");
                return (string)get.Invoke(null, new object[] { key });
            }
            finally
            {
                CultureInfo.CurrentUICulture = saved;
                context.Unload();
            }
        }

        [Fact]
        public void EnglishGivesTextAndUnknownKeyGivesNoDescription()
        {
            Assert.Equal(NoDescription, Get("en-US", "no_description"));
            // An unknown key is expected to give the same text as the no_description entry.
            Assert.Equal(NoDescription, Get("en-US", "no_such_function"));
        }

        [Fact]
        public void LanguageWithoutResourceFallsBackToEnglish()
        {
            // German is expected to give the same text that en-US gives.
            Assert.Equal(NoDescription, Get("de-DE", "no_description"));
        }
    }
}
