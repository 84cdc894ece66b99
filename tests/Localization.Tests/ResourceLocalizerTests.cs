/*
 * Exercises the static ResourceLocalizer: lookup of a key in the set language, fallback when a
 * language has no text of its own, replacement of an undefined language, and return of an unknown
 * key unchanged. Two tests point ResourcePath at a temporary folder holding a hand-written
 * language file and restore the previous path afterwards.
 */
using System;
using System.IO;
using Cyrinor.Localization;

namespace Localization.Tests
{
    // One class, so the tests that change the localizer's static language run one after another.
    public class ResourceLocalizerTests
    {
        [Fact]
        public void KeyResolvesInTheLanguageSet()
        {
            ResourceLocalizer.Language = "en_GB";

            Assert.Equal("Language", ResourceLocalizer.LocalizeString("pagesettingsview.language"));
        }

        [Fact]
        public void LanguageWithoutItsOwnTextFallsBackToTheFirstDefinedLanguage()
        {
            // The text falls back to the first defined language, yet Language keeps "it_IT". The
            // test at 364 differs: there, "xx_XX" is replaced by "en_GB" outright.
            ResourceLocalizer.Language = "it_IT";

            Assert.Equal("Male", ResourceLocalizer.LocalizeString("enumeration.patient_gender.sex_male"));
            Assert.Equal("it_IT", ResourceLocalizer.Language);
        }

        [Fact]
        public void UndefinedLanguageBecomesTheFirstDefinedLanguage()
        {
            ResourceLocalizer.Language = "xx_XX";

            Assert.Equal("Settings saved", ResourceLocalizer.LocalizeString("mainformview.setting_saved"));
            Assert.Equal("en_GB", ResourceLocalizer.Language);
        }

        [Fact]
        public void AFormWithoutItemsDoesNotStopTheFileFromLoading()
        {
            // The current path is saved and restored in finally, so the tests that follow read the
            // normal language files even if the assertion fails.
            string own = ResourceLocalizer.ResourcePath;
            // The Form element has no Item children; the file must still load and yield the string
            // from the Strings section.
            ResourceLocalizer.ResourcePath = LanguageFolder("<Form Name=\"pagesettingsview\" /><Strings><Item Name=\"pagesettingsview.language\"><Value Language=\"en_GB\">Sprache</Value></Item></Strings>");
            try
            {
                Assert.Equal("Sprache", ResourceLocalizer.LocalizeString("pagesettingsview.language"));
            }
            finally
            {
                ResourceLocalizer.ResourcePath = own;
            }
        }

        [Fact]
        public void AFileThatFailsToLoadDoesNotBlockTheNextLoad()
        {
            string own = ResourceLocalizer.ResourcePath;
            // The Item has no Value elements, so any exception from the lookup is accepted. The
            // check at 399 then shows that, once the path is restored, loading works again.
            ResourceLocalizer.ResourcePath = LanguageFolder("<Strings><Item Name=\"pagesettingsview.language\" /></Strings>");
            try
            {
                Assert.ThrowsAny<Exception>(() => ResourceLocalizer.LocalizeString("pagesettingsview.language"));
            }
            finally
            {
                ResourceLocalizer.ResourcePath = own;
            }

            Assert.Equal("Language", ResourceLocalizer.LocalizeString("pagesettingsview.language"));
        }

        /// <summary>A folder holding a language file that defines en_GB with the given forms and strings.</summary>
        private static string LanguageFolder(string content)
        {
            // A new GUID in the name gives every call its own directory.
            string folder = Path.Combine(Path.GetTempPath(), "Localization.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Every generated file declares en_GB as its only defined language and wraps the given
            // content after that declaration.
            File.WriteAllText(Path.Combine(folder, "LanguageFile.xml"), "<LanguageFile><DefinedLanguages><Item Language=\"en_GB\" /></DefinedLanguages>" + content + "</LanguageFile>");
            return folder;
        }

        [Fact]
        public void MissingKeyGivesTheKeyBack()
        {
            ResourceLocalizer.Language = "en_GB";

            // A key with no entry comes back unchanged instead of raising an error.
            Assert.Equal("gdt.description", ResourceLocalizer.LocalizeString("gdt.description"));
        }
    }
}
