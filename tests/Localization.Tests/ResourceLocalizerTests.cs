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
        public void MissingKeyGivesTheKeyBack()
        {
            ResourceLocalizer.Language = "en_GB";

            Assert.Equal("gdt.description", ResourceLocalizer.LocalizeString("gdt.description"));
        }
    }
}
