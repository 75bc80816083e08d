/*
 * Finds the installed major version of an Office application by looking up its executable in the
 * App Paths registry key and reading that file's version resource. GetInstalledOfficeVersion
 * chains the lookup, the version read and the mapping in OfficeVersionHelper. Registry and file
 * errors are logged instead of thrown, so a missing installation arrives there as major version 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace caltevia.Common.Core.Helper {

    /// <summary>
    ///     Helper-Assembly to work with the installed Office on this system.
    /// </summary>
    public class InstalledOfficeVersionHelper
    {
        /// <summary>
        /// Forwards to whatever logger LogProvider holds at call time, under this class's name.
        /// </summary>
        private static readonly Logging.LogProviderLogger Logger = new Logging.LogProviderLogger("InstalledOfficeVersionHelper");

        /// <summary>
        /// Get the install Version ( 2007 or 2010+ ) from the brought OfficeApplication
        /// </summary>
        /// <param name="officeApplication">Word, Excel, Outlook, PowerPoint</param>
        /// <returns>OfficeVersion of the found Version.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OfficeVersion GetInstalledOfficeVersion(OfficeApplication officeApplication)
        {
            return
                OfficeVersionHelper.GetOfficeVersionFromMajorVersionNumber(
                    GetOfficeMajorVersion(GetPathOfOfficeApplication(officeApplication)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetPathOfOfficeApplication(OfficeApplication a)
        {
            string officeApplication;
            // Maps the enum to the executable name used as the App Paths subkey; any other value
            // throws before the registry is read.
            switch (a) {
                case OfficeApplication.Word:
                    officeApplication = "WINWORD.EXE";
                    break;
                case OfficeApplication.Excel:
                    officeApplication = "EXCEL.EXE";
                    break;
                case OfficeApplication.PowerPoint:
                    officeApplication = "POWERPNT.EXE";
                    break;
                case OfficeApplication.Outlook:
                    officeApplication = "OUTLOOK.EXE";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("officeApplication");
            }
            try {
                // The current-user entry is read first; if it yields a path, the local-machine
                // entry is never consulted.
                using (var key = Registry.CurrentUser.OpenSubKey(
                    String.Format("{0}" + "{1}",
                                  @"Software\Microsoft\Windows\CurrentVersion\App Paths\",
                                  officeApplication), false))
                {
                    if (key != null)
                    {
                        // The empty name reads the key's default value, which holds the full path;
                        // if that value is absent, GetValue gives null, ToString throws, and the
                        // catch logs it before the machine hive is tried.
                        return key.GetValue("").ToString();
                    }
                }
            }
            catch (Exception ex) {
                Logger.ErrorException("Error reading the path", ex);
            }

            try {
                using (var key = Registry.LocalMachine.OpenSubKey(
                    String.Format("{0}" + "{1}",
                                  @"Software\Microsoft\Windows\CurrentVersion\App Paths\",
                                  officeApplication), false))
                {
                    if (key != null)
                    {
                        return key.GetValue("").ToString();
                    }
                }
            }
            catch (Exception ex) {
                Logger.ErrorException("Error reading the path", ex);
            }
            // Neither hive had the key: File.Exists(null) is false downstream, so the version
            // becomes 0.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetOfficeMajorVersion(string officeExecutablePath) {
            int majorVersion = 0;
            if (File.Exists(officeExecutablePath))
            {
                try
                {
                    // FileMajorPart is the first field of the file version, e.g. 14 for
                    // 14.0.4760.1000.
                    majorVersion = FileVersionInfo.GetVersionInfo(officeExecutablePath).FileMajorPart;
                }
                catch (Exception exc)
                {
                    Logger.ErrorException("Unable to get version information for Outlook installation at " + officeExecutablePath, exc);
                }
            }
            return majorVersion;
        }
    }
}
