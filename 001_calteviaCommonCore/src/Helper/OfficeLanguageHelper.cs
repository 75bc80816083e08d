/*
 * Finds an Office UI culture in the registry and applies it to a thread. GetUICultureFromRegistry
 * takes the digits after "Lcid=" from a shell key's default value under HKEY_CLASSES_ROOT. It uses
 * them to open a per-user LanguageResources key and turns its UILanguage value into a CultureInfo.
 * A missing key raises RegistryKeyNotFoundException with the path that was not found. The Try
 * variant turns any failure into false.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace caltevia.Common.Core.Helper
{
    public static partial class OfficeLanguageHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TrySetCurrentUICultureFromOfficeRegistry(
            this Thread thread, OfficeApplication baseOfficeApplication)
        {
            try
            {
                OfficeLanguageHelper.SetCurrentUICultureFromOfficeRegistry(thread, baseOfficeApplication);
                return true;
            }
            catch
            {
                // Any exception leaves the thread's UI culture unchanged, including a missing key,
                // a null default value or a culture identifier CultureInfo rejects.
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetCurrentUICultureFromOfficeRegistry(
            this Thread thread, OfficeApplication baseOfficeApplication)
        {
            thread.CurrentUICulture = OfficeLanguageHelper.GetUICultureFromRegistry(baseOfficeApplication);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CultureInfo GetUICultureFromRegistry(OfficeApplication baseOfficeApplication)
        {
            string officeApplicationRegKeyPath =
                string.Format(@"Software\Microsoft\Office\{0}\ReadingLocale", (object)baseOfficeApplication);
            using Microsoft.Win32.RegistryKey applicationSubkey1 = Registry.ClassesRoot.OpenSubKey(officeApplicationRegKeyPath, false);
            // OpenSubKey returns null for a missing key instead of throwing, so each level is
            // checked and reported with its own path. All keys are opened read-only and disposed
            // when the method returns.
            if (applicationSubkey1 == null)
                throw new OfficeLanguageHelper.RegistryKeyNotFoundException(officeApplicationRegKeyPath);
            using Microsoft.Win32.RegistryKey applicationSubkey2 = applicationSubkey1.OpenSubKey("shell", false);
            if (applicationSubkey2 == null)
                throw new OfficeLanguageHelper.RegistryKeyNotFoundException(
                    Path.Combine(officeApplicationRegKeyPath, "shell"));
            // The lookbehind keeps "Lcid=" out of the match, so text containing "Lcid=16" yields
            // "16". At most four digits are taken.
            Match match = Regex.Match(applicationSubkey2.GetValue(string.Empty).ToString(), "(?<=Lcid=)[0-9]{1,4}");
            // The matched digits become the major part of the version segment ("16" gives "16.0")
            // of the per-user LanguageResources key path.
            string subkey = string.Format("Software\\Microsoft\\Office\\{0}.0\\Common\\LanguageResources", (object)match.Value);
            using Microsoft.Win32.RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(subkey, false);
            if (registryKey == null)
                throw new OfficeLanguageHelper.RegistryKeyNotFoundException(subkey);
            int result;
            // A missing value defaults to false, whose text "False" does not parse, so result
            // stays 0 and 0 is what reaches CultureInfo. A stored number such as 1031 gives the
            // culture with that identifier.
            int.TryParse(registryKey.GetValue("UILanguage", (object)false).ToString(), out result);
            return new CultureInfo(result);
        }

        public partial class RegistryKeyNotFoundException : Exception
        {
            private string m_registryPath;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public RegistryKeyNotFoundException(string registryPath)
                : base(string.Format("Registry key not found: {0}", registryPath))
            {
                // The path is kept both in the message and in RegistryPath, so handlers can read
                // it without parsing text.
                this.RegistryPath = registryPath;
            }

            public string RegistryPath
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.m_registryPath;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                private set
                {
                    this.m_registryPath = value;
                }
            }
        }
    }
}
