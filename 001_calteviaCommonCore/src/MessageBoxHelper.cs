/*
 * Shows modal Windows Forms message boxes that all share one static caption, set through
 * MessageBoxTitle and read at each call. The ask methods turn the user's button choice into a bool
 * or a nullable bool. The info, warning and error methods show only an OK button and return
 * nothing.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace caltevia.Common.Core
{
    public static class MessageBoxHelper
    {
        /// <summary>
        /// Shared by every call in the process, so changing it affects every box shown afterward.
        /// </summary>
        private static string _messageBoxTitle = null;

        public static string MessageBoxTitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _messageBoxTitle; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _messageBoxTitle = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowInfo(string message)
        {
            MessageBox.Show(message, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowWarning(string message)
        {
            MessageBox.Show(message, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowError(string message)
        {
            MessageBox.Show(message, MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Returns true only for Yes; any other result gives false. The icon defaults to a question
        /// mark, but callers may pass any icon.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ShowYesNo(string message, MessageBoxIcon icon = MessageBoxIcon.Question)
        {
            return MessageBox.Show(message, MessageBoxTitle, MessageBoxButtons.YesNo, icon) == DialogResult.Yes;
        }

        /// <summary>
        /// True only for OK; Cancel, or closing the box, gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ShowOKCancel(string message, MessageBoxIcon icon = MessageBoxIcon.Question)
        {
            return MessageBox.Show(message, MessageBoxTitle, MessageBoxButtons.OKCancel, icon) == DialogResult.OK;
        }

        /// <summary>
        /// Three-way answer: Yes maps to true, No to false, and anything else, such as Cancel or
        /// closing the box, to null. Callers must therefore test for null separately from false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? ShowYesNoCancel(string message, MessageBoxIcon icon = MessageBoxIcon.Question)
        {
            switch (MessageBox.Show(message, MessageBoxTitle, MessageBoxButtons.YesNoCancel, icon))
            {
                case DialogResult.Yes:
                    return true;
                case DialogResult.No:
                    return false;
                default:
                    return null;
            }
        }
    }
}
