/*
 * Checks the Application extensions that derive the Office version from Version and the culture
 * from the UI language ID. It also checks the PropertyAccessor helpers that read or delete a
 * property without throwing when the property is absent or its value does not fit the requested
 * type.
 */
using caltevia.Common.Core;
using caltevia.Common.Outlook.Extensions;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using static caltevia.Common.Tests.OutlookModel;

namespace caltevia.Common.Tests.Outlook
{
    public class ApplicationTests
    {
        [Fact]
        public void Application_GivesOfficeVersionAndCulture()
        {
            // The UI language ID 1031 yields de-DE, and "16.0.0.4266" maps to Newer as it does in
            // OfficeVersionHelper.
            var app = new Application { Version = "16.0.0.4266", LanguageSettings = new LanguageSettings() };
            app.LanguageSettings.LanguageIDs[MsoAppLanguageID.msoLanguageIDUI] = 1031;
            Assert.Equal(OfficeVersion.Newer, app.GetOfficeVersion());
            Assert.Equal("de-DE", app.GetCulture().Name);
        }

        [Fact]
        public void PropertyHelpers_TryGetAndTryDelete()
        {
            // Before the property is set, every helper reports absence: null, false and false.
            var accessor = new MailItem().PropertyAccessor;
            const string count = Tag + "10000003";
            Assert.Null(accessor.TryGetProperty<int>(count));
            Assert.False(accessor.TryGetProperty(count, out int missing));
            Assert.False(accessor.TryDeleteProperty(count));

            accessor.SetProperty(count, 300);
            Assert.Equal(300, accessor.TryGetProperty<int>(count));
            // 300 does not fit in a byte, so both byte reads fail while the int and long reads
            // succeed.
            Assert.Null(accessor.TryGetProperty<byte>(count));
            Assert.True(accessor.TryGetProperty(count, out long value) && value == 300);
            Assert.False(accessor.TryGetProperty(count, out byte overflow));
            // Delete returns true only when there is something to remove, and afterwards the read
            // gives null again.
            Assert.True(accessor.TryDeleteProperty(count));
            Assert.Null(accessor.TryGetProperty<int>(count));
        }
    }
}
