/*
 * Names four Office applications, Word, Excel, PowerPoint and Outlook, as an enum for callers to
 * choose among.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Principal;
using caltevia.Common.Core.Helper;

namespace caltevia.Common.Core.Helper
{
    #region Enums
    public enum OfficeApplication
    {
        Word,
        Excel,
        PowerPoint,
        Outlook
    }
    #endregion
}
