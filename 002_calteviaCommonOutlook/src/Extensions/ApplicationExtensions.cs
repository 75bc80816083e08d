/*
 * Extension methods on the Outlook application object. GetOfficeVersion parses the application's
 * Version string with OfficeVersionHelper. GetCulture turns the language ID that Office reports
 * for a chosen language setting into a CultureInfo, keeping the LanguageSettings object in a
 * COMHelper for the duration of the call.
 */
using System;
using System.Globalization;
using caltevia.Common.Core;
using caltevia.Common.Core.Helper;
using msoLanguageID = Microsoft.Office.Core.MsoLanguageID;
using msoAppLanguageID = Microsoft.Office.Core.MsoAppLanguageID;

namespace caltevia.Common.Outlook.Extensions
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    public static class ApplicationExtensions
    {
        public static OfficeVersion GetOfficeVersion(this Outlook._Application application)
        {
            return OfficeVersionHelper.GetOfficeVersionFromVersionString(application.Version);
        }

        public static CultureInfo GetCulture(this Outlook._Application outlookApplication, msoAppLanguageID msoAppLanguageId = msoAppLanguageID.msoLanguageIDUI)
        {
            using (var helper = new COMHelper())
            {
                var languageSettings = outlookApplication.LanguageSettings;
                helper.Add(languageSettings);
                // The language ID is used directly as a culture identifier; the CultureInfo(int)
                // constructor throws if no culture has that ID.
                return new CultureInfo(languageSettings.get_LanguageID(msoAppLanguageId));
            }
        }
    }
}
