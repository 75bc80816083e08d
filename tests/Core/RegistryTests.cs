/*
 * Exercises the registry helpers against the live Windows registry: Office version detection from
 * App Paths entries and file versions, Office UI culture lookup, a typed value accessor and a key
 * wrapper. Each test writes the keys it needs, runs the code under test, then deletes those keys
 * in a finally block, mostly through WithKey, so no keys are left behind when an assertion fails.
 * The two RegistryAccessor tests share SettingsPath and rely on each other's cleanup, because the
 * missing-value checks expect that key to hold none of the names they read.
 */
using System;
using System.Globalization;
using System.Threading;
using caltevia.Common.Core;
using caltevia.Common.Core.Helper;
using Microsoft.Win32;
using Xunit;

namespace caltevia.Common.Tests.Core
{
    public class RegistryTests
    {
        /// <summary>
        /// Ends with a backslash so that an executable name such as OUTLOOK.EXE can be appended
        /// directly to form the per-application key.
        /// </summary>
        const string AppPaths = @"Software\Microsoft\Windows\CurrentVersion\App Paths\";
        /// <summary>
        /// Full path of the test assembly. Written as an App Paths default value, it gives the
        /// version helper a real file whose file version it can read.
        /// </summary>
        static readonly string ThisFile = typeof(RegistryTests).Assembly.Location;

        /// <summary>
        /// Creates root\path and lets fill write values into it. That handle is disposed before
        /// test runs, so the code under test opens the key itself. The subtree is deleted in
        /// finally with throwOnMissingSubKey false, so cleanup does not throw if the key is already
        /// gone.
        /// </summary>
        static void WithKey(Microsoft.Win32.RegistryKey root, string path, Action<Microsoft.Win32.RegistryKey> fill, Action test)
        {
            using (var key = root.CreateSubKey(path)) fill(key);
            try { test(); }
            finally { root.DeleteSubKeyTree(path, false); }
        }

        [Fact]
        public void InstalledOfficeVersion_ReadsTheUserAppPathThenTheFileVersion()
        {
            // The user-level OUTLOOK.EXE entry points at the test assembly. Office2013 is expected
            // only because that assembly's file version maps to it, so changing the assembly
            // version changes this result.
            WithKey(Registry.CurrentUser, AppPaths + "OUTLOOK.EXE", k => k.SetValue("", ThisFile), () =>
                Assert.Equal(OfficeVersion.Office2013, InstalledOfficeVersionHelper.GetInstalledOfficeVersion(OfficeApplication.Outlook)));
        }

        [Fact]
        public void InstalledOfficeVersion_FallsBackToTheMachineAppPathAndToUnknown()
        {
            // Only the machine-level WINWORD.EXE entry exists here, so a correct result shows the
            // lookup falls back from CurrentUser to LocalMachine.
            WithKey(Registry.LocalMachine, AppPaths + "WINWORD.EXE", k => k.SetValue("", ThisFile), () =>
                Assert.Equal(OfficeVersion.Office2013, InstalledOfficeVersionHelper.GetInstalledOfficeVersion(OfficeApplication.Word)));
            // A path to a file that does not exist yields Unknown, not an exception.
            WithKey(Registry.CurrentUser, AppPaths + "EXCEL.EXE", k => k.SetValue("", "/no/such/EXCEL.EXE"), () =>
                Assert.Equal(OfficeVersion.Unknown, InstalledOfficeVersionHelper.GetInstalledOfficeVersion(OfficeApplication.Excel)));
            // The value 9 cast to OfficeApplication is rejected with ArgumentOutOfRangeException
            // instead of giving Unknown.
            Assert.Throws<ArgumentOutOfRangeException>(() => InstalledOfficeVersionHelper.GetInstalledOfficeVersion((OfficeApplication)9));
        }

        [Fact]
        public void OfficeVersionHelper_MapsVersionStringsAndMajorNumbers()
        {
            Assert.Equal(OfficeVersion.Newer, OfficeVersionHelper.GetOfficeVersionFromVersionString("16.0.0.4266"));
            Assert.Equal(OfficeVersion.Office2010, OfficeVersionHelper.GetOfficeVersionFromVersionString("14.0"));
            // A bare "16" with no minor part gives Unknown, while "14.0" above is enough, so the
            // string needs at least two dotted parts.
            Assert.Equal(OfficeVersion.Unknown, OfficeVersionHelper.GetOfficeVersionFromVersionString("16"));
            // Major numbers below the known range map to Older and those above it to Newer. The
            // number 13 lies inside the range but matches no version, so it maps to Unknown.
            Assert.Equal(OfficeVersion.Older, OfficeVersionHelper.GetOfficeVersionFromMajorVersionNumber(8));
            Assert.Equal(OfficeVersion.Unknown, OfficeVersionHelper.GetOfficeVersionFromMajorVersionNumber(13));
            Assert.Equal(OfficeVersion.Newer, OfficeVersionHelper.GetOfficeVersionFromMajorVersionNumber(19));
        }

        [Fact]
        public void OfficeLanguage_ReadsTheUICultureFromTheRegistry()
        {
            // ReadingLocale\shell is created under ClassesRoot and the 16.0 LanguageResources key
            // under CurrentUser. The nested WithKey calls remove both even if an assertion fails.
            const string locale = @"Software\Microsoft\Office\Outlook\ReadingLocale";
            const string resources = @"Software\Microsoft\Office\16.0\Common\LanguageResources";
            WithKey(Registry.ClassesRoot, locale + @"\shell", k => k.SetValue("", "open /Lcid=16"), () =>
            WithKey(Registry.CurrentUser, resources, k => k.SetValue("UILanguage", 1031), () =>
            {
                // The value 1031 in UILanguage comes back as de-DE, the culture with that LCID.
                Assert.Equal("de-DE", OfficeLanguageHelper.GetUICultureFromRegistry(OfficeApplication.Outlook).Name);
                // An unstarted thread serves only as the target object. The assertion reads the
                // CurrentUICulture that the extension set on it.
                var thread = new Thread(() => { });
                thread.SetCurrentUICultureFromOfficeRegistry(OfficeApplication.Outlook);
                Assert.Equal("de-DE", thread.CurrentUICulture.Name);
            }));
            // WithKey removes only ReadingLocale\shell, so the Outlook key that CreateSubKey
            // created above it under ClassesRoot is deleted here.
            Registry.ClassesRoot.DeleteSubKeyTree(@"Software\Microsoft\Office\Outlook", false);
        }

        [Fact]
        public void OfficeLanguage_MissingKeyNamesThePathAndTryGivesFalse()
        {
            // With no ReadingLocale key for PowerPoint, the lookup throws
            // RegistryKeyNotFoundException. The exception carries the exact missing path, which
            // also appears in its message. This test assumes the machine has no such key.
            var missing = Assert.Throws<OfficeLanguageHelper.RegistryKeyNotFoundException>(() =>
                OfficeLanguageHelper.GetUICultureFromRegistry(OfficeApplication.PowerPoint));
            Assert.Equal(@"Software\Microsoft\Office\PowerPoint\ReadingLocale", missing.RegistryPath);
            Assert.Contains(missing.RegistryPath, missing.Message);

            // The thread starts on the invariant culture, so the test can check that a false
            // result from the Try variant leaves the culture untouched.
            var thread = new Thread(() => { }) { CurrentUICulture = CultureInfo.InvariantCulture };
            Assert.False(thread.TrySetCurrentUICultureFromOfficeRegistry(OfficeApplication.PowerPoint));
            Assert.Same(CultureInfo.InvariantCulture, thread.CurrentUICulture);
        }

        /// <summary>
        /// Both RegistryAccessor tests use this CurrentUser key and remove it in finally through a
        /// separate RegistryKey instance.
        /// </summary>
        const string SettingsPath = @"Software\caltevia.Tests\Settings";

        [Fact]
        public void RegistryAccessor_StoresTypedValuesAndReadsThemBack()
        {
            var settings = new RegistryAccessor(RegistryHive.CurrentUser, SettingsPath);
            try
            {
                settings.SetValue("name", "Ann");
                settings.SetValue("count", 42);
                // 5000000000 exceeds the int range, so the long overload stores it, and passing a
                // long default to GetIntValue reads it back as a long.
                settings.SetValue("big", 5000000000L);
                settings.SetValue("on", true);
                settings.SetValue("ratio", 1.5);
                Assert.Equal("Ann", settings.GetStringValue("name", "x"));
                Assert.Equal(42, settings.GetIntValue("count", 0));
                Assert.Equal(5000000000L, settings.GetIntValue("big", 0L));
                Assert.True(settings.GetBoolValue("on", false));
                Assert.Equal(1.5, settings.GetDoubleValue("ratio", 0));
                // ExistsValue is true for a value written above and false for "other", which was
                // never set.
                Assert.True(settings.ExistsValue("count"));
                Assert.False(settings.ExistsValue("other"));
            }
            finally
            {
                // Cleanup goes through a RegistryKey over the same hive and path, not through the
                // accessor.
                new caltevia.Common.Core.RegistryKey(RegistryHive.CurrentUser, SettingsPath).RemoveNativeKey();
            }
        }

        [Fact]
        public void RegistryAccessor_GivesDefaultsForMissingOrBadValues()
        {
            // Before anything is written under SettingsPath, each getter returns the default
            // passed in and ExistsValue is false.
            var missing = new RegistryAccessor(RegistryHive.CurrentUser, SettingsPath);
            Assert.Equal("d", missing.GetStringValue("name", "d"));
            Assert.Equal(7, missing.GetIntValue("count", 7));
            Assert.Equal(2.5, missing.GetDoubleValue("ratio", 2.5));
            Assert.False(missing.ExistsValue("count"));

            var settings = new RegistryAccessor(RegistryHive.CurrentUser, SettingsPath);
            try
            {
                // These are values of the wrong kind: a non-numeric string under count and the
                // string "True" under on.
                settings.SetValue("count", "abc");
                settings.SetValue("on", "True");
                // An unparsable number falls back to the default for both the int overload and the
                // long overload.
                Assert.Equal(7, settings.GetIntValue("count", 7));
                Assert.Equal(8L, settings.GetIntValue("count", 8L));
                // The bool getter returns whichever default is passed, true or false, so the
                // stored string "True" is not read as a bool.
                Assert.True(settings.GetBoolValue("on", true));
                Assert.False(settings.GetBoolValue("on", false));
                Assert.Equal(3, settings.GetIntValue("absent", 3));
            }
            finally
            {
                new caltevia.Common.Core.RegistryKey(RegistryHive.CurrentUser, SettingsPath).RemoveNativeKey();
            }
        }

        [Fact]
        public void RegistryKey_CreatesOpensAndRemovesTheKey()
        {
            // GetOrCreateNativeKey and GetNativeKey return Microsoft.Win32 keys that the caller
            // disposes. After RemoveNativeKey, GetNativeKey returns null, and removing the missing
            // key a second time throws ArgumentException.
            var key = new caltevia.Common.Core.RegistryKey(RegistryHive.CurrentUser, @"Software\caltevia.Tests\Key");
            using (var created = key.GetOrCreateNativeKey()) created.SetValue("v", 1);
            using (var opened = key.GetNativeKey()) Assert.Equal(1, opened.GetValue("v"));
            key.RemoveNativeKey();
            Assert.Null(key.GetNativeKey());
            Assert.Throws<ArgumentException>(() => key.RemoveNativeKey());
        }
    }
}
