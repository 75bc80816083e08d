/*
 * Pins down edge cases of the core helpers: collection and string extensions, natural-order
 * comparers, path helpers, temporary files, logging and a priority queue. Each test works on its
 * own inputs. Tests that change process-wide state, namely the current logger or an environment
 * variable, restore it in finally so later tests start from the default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using caltevia.Common.Core;
using caltevia.Common.Core.Helper;
using caltevia.Common.Core.Logging;
using Xunit;

namespace caltevia.Common.Tests.Core
{
    public class HelperTests
    {
        [Fact]
        public void DictionaryAdd_CreatesTheInnerDictionaryOnceAndRejectsADuplicate()
        {
            var outer = new Dictionary<string, Dictionary<int, string>>();
            // The type arguments name the inner dictionary type, the outer key, the inner key and
            // the value. The first call for "a" creates the inner dictionary and the second reuses
            // it, so both values land in one.
            outer.Add<Dictionary<int, string>, string, int, string>("a", 1, "one");
            outer.Add<Dictionary<int, string>, string, int, string>("a", 2, "two");
            Assert.Equal(new[] { "one", "two" }, outer["a"].Values);
            // A repeated inner key throws ArgumentException rather than overwriting.
            Assert.Throws<ArgumentException>(() => outer.Add<Dictionary<int, string>, string, int, string>("a", 1, "again"));
        }

        [Fact]
        public void InSetsOf_SplitsIntoBatchesWithoutAnEmptyOne()
        {
            // Seven items in sets of three give 3, 3 and a final partial batch of 1.
            Assert.Equal(new[] { 3, 3, 1 }, Enumerable.Range(1, 7).InSetsOf(3).Select(b => b.Count));
            Assert.Equal(new[] { 4, 5, 6 }, Enumerable.Range(1, 7).InSetsOf(3).ElementAt(1));
            // When the count divides evenly, no trailing empty batch appears.
            Assert.Equal(new[] { 3, 3 }, Enumerable.Range(1, 6).InSetsOf(3).Select(b => b.Count));
            Assert.Empty(new int[0].InSetsOf(3));
        }

        /// <summary>
        /// ByName only supplies CompareInternal, so the handling of null and of non-FileInfo
        /// arguments tested below comes from NaturalComparerBase.
        /// </summary>
        class ByName : NaturalComparerBase<FileInfo>
        {
            protected override int CompareInternal(FileInfo x, FileInfo y) => NativeCompareNatural(x.Name, y.Name);
        }

        [Fact]
        public void NaturalComparers_SortNumbersByValueIgnoringCase()
        {
            var names = new List<string> { "file10.txt", "File2.txt", "file1.txt", "file02b.txt" };
            names.Sort(new NaturalStringComparer());
            // Digits compare by value, so 2 sorts before 10, and case is ignored. The test also
            // expects File2.txt ahead of file02b.txt, whose number is also 2.
            Assert.Equal(new[] { "file1.txt", "File2.txt", "file02b.txt", "file10.txt" }, names);
            // Ignoring case also covers non-ASCII letters.
            Assert.Equal(0, new NaturalStringComparer().Compare("ÄRGER", "ärger"));

            var files = new[] { "b10", "b9", "a" }.Select(n => new FileInfo(n)).ToList();
            files.Sort(new NaturalFileInfoNameComparer());
            Assert.Equal(new[] { "a", "b9", "b10" }, files.Select(f => f.Name));

            var items = new System.Collections.ArrayList { new FileInfo("x10"), null, new FileInfo("x9") };
            items.Sort(new ByName());
            // ArrayList.Sort goes through the non-generic IComparer, and null sorts first there.
            Assert.Equal(new[] { null, "x9", "x10" }, items.Cast<FileInfo>().Select(f => f?.Name));

            var numbers = new System.Collections.ArrayList { 10, 9, null };
            // The selector maps each int to a key, n9 and n10, which is then compared naturally.
            // The null element still sorts first.
            numbers.Sort(new NaturalComparer<int>(n => "n" + n));
            Assert.Equal(new object[] { null, 9, 10 }, numbers.Cast<object>());
        }

        [Fact]
        public void NaturalComparers_HandleNullAndForeignObjects()
        {
            Assert.True(new NaturalStringComparer().Compare(null, "a") < 0);
            Assert.Equal(0, new NaturalStringComparer().Compare(null, null));
            // ByName ranks an object that is not a FileInfo below a FileInfo. The generic
            // NaturalComparer<FileInfo> casts instead and throws InvalidCastException.
            Assert.True(new ByName().Compare("not a file", new FileInfo("a")) < 0);
            Assert.Throws<InvalidCastException>(() => new NaturalComparer<FileInfo>().Compare("x", new FileInfo("a")));
        }

        [Fact]
        public void RelativePathHelper_WalksUpToTheSharedFolder()
        {
            // Both paths share /a, and the source file sits in b one level below it. So the result
            // steps up once and then down into c.
            Assert.Equal("../c/g.txt", RelativePathHelper.GetRelativePath("/a/b/f.txt", "/a/c/g.txt"));
            Assert.Equal("g.txt", RelativePathHelper.GetRelativePath("/a/b/f.txt", "/a/b/g.txt"));
            Assert.Equal("../inbox/new.eml", RelativePathHelper.GetRelativePath("/srv/mail/in/today.eml", "/srv/mail/inbox/new.eml"));
            // With no shared root, here a drive path against a rooted slash path, the target comes
            // back unchanged.
            Assert.Equal(@"D:\mail\new.eml", RelativePathHelper.GetRelativePath("/srv/mail/in/today.eml", @"D:\mail\new.eml"));
            Assert.True(RelativePathHelper.IsRelativePath("docs\\a.txt"));
            // A UNC path counts as absolute, and whitespace counts as no relative path.
            Assert.False(RelativePathHelper.IsRelativePath("\\\\server\\a.txt"));
            Assert.False(RelativePathHelper.IsRelativePath(" "));
        }

        [Fact]
        public void SecureString_RoundTripsAndRejectsNull()
        {
            var secure = "pa55word".ConvertToSecureString();
            // The converted SecureString is made read-only.
            Assert.True(secure.IsReadOnly());
            Assert.Equal("pa55word", secure.ConvertToUnsecureString());
            Assert.Throws<ArgumentNullException>(() => ((string)null).ConvertToSecureString());
            Assert.Throws<ArgumentNullException>(() => ((System.Security.SecureString)null).ConvertToUnsecureString());
        }

        [Fact]
        public void Replace_UsesTheComparisonAndSkipsAnEmptyOldValue()
        {
            // The Replace extensions in Core and in Core.Helper run through the same cases.
            foreach (Func<string, string, string, StringComparison, string> replace in new Func<string, string, string, StringComparison, string>[]
                     { caltevia.Common.Core.StringExtensions.Replace, caltevia.Common.Core.Helper.StringExtensions.Replace })
            {
                Assert.Equal("bye and bye", replace("Hello and hELLO", "hello", "bye", StringComparison.OrdinalIgnoreCase));
                Assert.Equal("Hello", replace("Hello", "hello", "bye", StringComparison.Ordinal));
                // Matches are taken left to right without overlap. The "aa" at the start is
                // replaced, leaving "b" followed by the last "a".
                Assert.Equal("ba", replace("aaa", "aa", "b", StringComparison.Ordinal));
                // An empty old value returns the input unchanged, where string.Replace would
                // throw.
                Assert.Equal("abc", replace("abc", "", "x", StringComparison.Ordinal));
            }
        }

        [Fact]
        public void TemporaryFile_WritesReadsAndRemovesFileAndFolder()
        {
            string file, folder;
            // Given a name, TemporaryFile puts the file in its own folder, and the test expects
            // Dispose to remove both.
            using (var temporary = new TemporaryFile("report.txt"))
            {
                file = temporary.Filename;
                folder = Path.GetDirectoryName(file);
                temporary.WriteTextContents("hello");
                Assert.Equal("hello", File.ReadAllText(file));
                temporary.WriteBinaryContents(new byte[] { 1, 2, 3 });
                Assert.Equal(new byte[] { 1, 2, 3 }, temporary.GetBinaryContents());
            }
            Assert.False(File.Exists(file));
            Assert.False(Directory.Exists(folder));

            // Without a name, the file already exists once the object is made.
            var plain = new TemporaryFile();
            Assert.True(File.Exists(plain.Filename));
            Assert.True(plain.TryDelete());
            Assert.False(File.Exists(plain.Filename));
            // Deleting a file that is already gone still reports success.
            Assert.True(plain.TryDelete());
        }

        [Fact]
        public void TemporaryFile_ForcedDelayRegistersFileThenFolderForReboot()
        {
            var list = Path.GetTempFileName();
            // The variable points at a list file. The test expects a forced delayed delete to
            // write the file and then its folder there, leaving the file on disk.
            Environment.SetEnvironmentVariable("KERNEL32_PENDING_DELETES", list);
            var temporary = new TemporaryFile("locked.txt") { ForceDelayDeletionUntilReboot = true };
            try
            {
                Assert.True(temporary.TryDelete());
                Assert.True(File.Exists(temporary.Filename));
                Assert.Equal(new[] { temporary.Filename, Path.GetDirectoryName(temporary.Filename) }, File.ReadAllLines(list));
            }
            finally
            {
                Environment.SetEnvironmentVariable("KERNEL32_PENDING_DELETES", null);
                // The flag is cleared before Dispose so that Dispose deletes the file and folder
                // now. The variable is reset so other tests are unaffected.
                temporary.ForceDelayDeletionUntilReboot = false;
                temporary.Dispose();
                File.Delete(list);
            }
        }

        [Fact]
        public void LogProvider_HandsEverythingToTheCurrentLoggerAndNullGivesNoOp()
        {
            // Before any logger is set, Current is a logger with error logging off.
            Assert.False(LogProvider.Current.IsErrorEnabled);
            var logger = new RecordingLogger();
            LogProvider.SetCurrentLogger(logger);
            try
            {
                var failure = new Exception("x");
                var source = new LogProviderLogger("Source");
                source.Info("{0} items", 3);
                source.WarnException("failed", failure);
                source.Fatal("stop");
                Assert.True(source.IsTraceEnabled);
                // Each call reaches the current logger as level, source name and formatted
                // message. WarnException passes its exception along.
                Assert.Equal(new[] { "Info|Source|3 items", "Warn|Source|failed", "Fatal|Source|stop" }, logger.Lines);
                Assert.Same(failure, logger.Exceptions.Single());
            }
            finally
            {
                // Setting null puts the default back, so later tests do not write into this
                // RecordingLogger.
                LogProvider.SetCurrentLogger(null);
            }
            Assert.NotNull(LogProvider.Current);
            // After null, Current is a different logger, and the Error call below is not recorded,
            // leaving 3 lines.
            Assert.NotSame(logger, LogProvider.Current);
            new LogProviderLogger("Source").Error("dropped");
            Assert.Equal(3, logger.Lines.Count);
        }

        [Fact]
        public void PathHelper_GivesTheCallersFolderAndNewTempFolders()
        {
            // AssemblyPath is the folder of the calling assembly, here the test assembly.
            Assert.Equal(Path.GetDirectoryName(typeof(HelperTests).Assembly.Location), PathHelper.AssemblyPath);
            string first = PathHelper.CreateTempDirectory(), second = PathHelper.CreateTempDirectory();
            Assert.True(Directory.Exists(first));
            Assert.NotEqual(first, second);
            // Each call makes a new folder under the system temp path, which the test removes
            // itself.
            Assert.StartsWith(Path.GetTempPath(), first);
            Directory.Delete(first);
            Directory.Delete(second);
        }

        [Fact]
        public void PriorityQueue_DequeuesSmallestFirst()
        {
            var queue = new PriorityQueue<int>();
            // Duplicates are kept, so both 1s come out.
            foreach (var n in new[] { 5, 1, 4, 1, 3, 2 }) queue.Enqueue(n);
            Assert.Equal(1, queue.Peek());
            Assert.Equal(6, queue.Count());
            Assert.EndsWith(" count = 6", queue.ToString());
            Assert.Equal(new[] { 1, 1, 2, 3, 4, 5 }, Enumerable.Range(0, 6).Select(i => queue.Dequeue()));
            queue.Enqueue(7);
            queue.Clear();
            Assert.Equal(0, queue.Count());
            // After Clear, Peek on the empty queue throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => queue.Peek());
        }
    }
}
