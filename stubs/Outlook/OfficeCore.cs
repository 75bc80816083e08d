// Stand-in for the Office core interop types (Microsoft.Office.Core) that caltevia.Common.Outlook
// calls; a small working model, not the real assembly (see README).
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoAppLanguageID
    {
        msoLanguageIDUI = 2
    }

    /// <summary>
    /// Only its name is used by the library.
    /// </summary>
    public enum MsoLanguageID
    {
    }

    public class LanguageSettings
    {
        /// <summary>
        /// Stand-in: the language id the host reports for each kind of language setting.
        /// </summary>
        public Dictionary<MsoAppLanguageID, int> LanguageIDs { get; } = new Dictionary<MsoAppLanguageID, int>();

        public int get_LanguageID(MsoAppLanguageID id)
        {
            return LanguageIDs[id];
        }
    }
}
