/*
 * Owns one temporary file, and with the name-taking constructor also the folder created for it,
 * and removes both in Dispose. TryDelete deletes at once, unless ForceDelayDeletionUntilReboot is
 * set. In that case, or when immediate deletion throws, it asks Windows through MoveFileEx to
 * delete the file and folder at the next restart. Failures are logged and reported as false rather
 * than rethrown.
 */
using caltevia.Common.Core.Logging;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace caltevia.Common.Core.Helper
{
    public partial class TemporaryFile : IDisposable
    {
        private static readonly LogProviderLogger s_Logger = new LogProviderLogger(nameof(TemporaryFile));
        private readonly string m_Filename;
        /// <summary>
        /// Null when the parameterless constructor is used. TryDelete checks it, so only the
        /// folder-owning form removes a folder.
        /// </summary>
        private readonly string m_TemporaryDirectory;
        private bool m_ForceDelayDeletionUntilReboot;

        /// <summary>
        /// A new empty file in the temp folder, without a folder of its own.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TemporaryFile()
        {
            // Path.GetTempFileName creates the empty file on disk and returns its full path.
            this.m_Filename = Path.GetTempFileName();
        }

        /// <summary>
        /// A new empty file of the given name inside a new folder of its own, removed with it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TemporaryFile(string fileName)
        {
            this.m_TemporaryDirectory = PathHelper.CreateTempDirectory();
            this.m_Filename = Path.Combine(this.m_TemporaryDirectory, fileName);
            // Writing zero bytes creates the file now, so Filename exists right after
            // construction, as with the other constructor.
            File.WriteAllBytes(this.m_Filename, new byte[0]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] GetBinaryContents()
        {
            return File.ReadAllBytes(this.m_Filename);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteBinaryContents(byte[] contents)
        {
            File.WriteAllBytes(this.m_Filename, contents);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteTextContents(string contents)
        {
            File.WriteAllText(this.m_Filename, contents);
        }

        public string Filename
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_Filename;
            }
        }

        public bool ForceDelayDeletionUntilReboot
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.m_ForceDelayDeletionUntilReboot;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.m_ForceDelayDeletionUntilReboot = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryDelete()
        {
            try
            {
                // A file that is already gone counts as success. Any folder this instance created
                // is then left in place.
                if (!File.Exists(this.m_Filename))
                    return true;
                if (this.ForceDelayDeletionUntilReboot)
                {
                    // A null new name with the delay flag schedules deletion at restart instead of
                    // a move. The return value only tells whether the scheduling worked.
                    if (!TemporaryFile.MoveFileEx(this.m_Filename, (string)null, TemporaryFile.MoveFileFlags.DelayUntilReboot))
                    {
                        TemporaryFile.s_Logger.Warn(string.Format("Failed setting file {0} to delete on reboot.", (object)this.m_Filename));
                        return false;
                    }
                    if (!string.IsNullOrWhiteSpace(this.m_TemporaryDirectory) && !TemporaryFile.MoveFileEx(this.m_TemporaryDirectory, (string)null, TemporaryFile.MoveFileFlags.DelayUntilReboot))
                    {
                        TemporaryFile.s_Logger.Warn(string.Format("Failed setting temporary directory {0} to delete on reboot.", (object)this.m_TemporaryDirectory));
                        return false;
                    }
                }
                else
                {
                    // The file goes first because Directory.Delete without recursion needs an
                    // empty folder.
                    File.Delete(this.m_Filename);
                    // If the folder is not empty or cannot be removed, the exception lands in the
                    // catch below.
                    if (!string.IsNullOrWhiteSpace(this.m_TemporaryDirectory))
                        Directory.Delete(this.m_TemporaryDirectory);
                }
            }
            catch (Exception ex)
            {
                // Any failure above, including a failed Directory.Delete after the file was
                // already deleted, falls back to scheduling deletion at restart.
                TemporaryFile.s_Logger.DebugException(string.Format("Failed deleting temporary file {0}. Trying again on reboot.", (object)this.m_Filename), ex);
                if (!TemporaryFile.MoveFileEx(this.m_Filename, (string)null, TemporaryFile.MoveFileFlags.DelayUntilReboot))
                {
                    TemporaryFile.s_Logger.WarnException(string.Format("Failed setting temporary file {0} to delete on reboot.", (object)this.m_Filename), ex);
                    return false;
                }
                if (!string.IsNullOrWhiteSpace(this.m_TemporaryDirectory) && !TemporaryFile.MoveFileEx(this.m_TemporaryDirectory, (string)null, TemporaryFile.MoveFileFlags.DelayUntilReboot))
                {
                    TemporaryFile.s_Logger.Warn(string.Format("Failed setting temporary directory {0} to delete on reboot.", (object)this.m_TemporaryDirectory));
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // The result is ignored. Each call runs TryDelete again, and once the file is deleted
            // that returns true at once.
            this.TryDelete();
        }

        [Flags]
        private enum MoveFileFlags : uint
        {
            /// <summary>
            /// Same value as the Win32 MOVEFILE_DELAY_UNTIL_REBOOT flag.
            /// </summary>
            DelayUntilReboot = 4
        }

        /// <summary>
        /// SetLastError lets a caller read the Win32 error with Marshal.GetLastWin32Error after a
        /// false return, though this class does not read it.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, TemporaryFile.MoveFileFlags dwFlags);
    }
}
