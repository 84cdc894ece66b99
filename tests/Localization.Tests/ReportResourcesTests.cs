using System.Globalization;
using System.Linq;
using System.Reflection;
using Cyrinor.PDF_I18N;

namespace Localization.Tests
{
    public class ReportResourcesTests
    {
        [Fact]
        public void EveryReportStringResolvesInTheReportCulture()
        {
            var properties = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string)).ToList();
            Assert.Equal(93, properties.Count);

            // The report sets Resources.Culture from its settings; cultures without their own
            // resources fall back to the neutral strings.
            foreach (var culture in new[] { CultureInfo.InvariantCulture, new CultureInfo("de-DE") })
            {
                Resources.Culture = culture;
                foreach (var property in properties)
                    Assert.False(string.IsNullOrEmpty((string)property.GetValue(null)), property.Name);
            }
        }
    }
}
