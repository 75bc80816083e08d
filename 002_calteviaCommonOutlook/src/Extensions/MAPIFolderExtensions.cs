/*
 * Folder helpers. GetOwnerSmtpAddress delegates to FolderOwnerResolver. ReloadFromSession fetches
 * the folder again from its session using its entry and store IDs. GetNewComReference returns a
 * new reference to the same folder through its property accessor's Parent. Session and accessor
 * objects go into a COMHelper; the folders that are returned do not.
 */
using System.Net.Mail;
using caltevia.Common.MAPI;
using caltevia.Common.Core;
using caltevia.Common.Core.Logging;
using caltevia.Common.Outlook.Helper;

namespace caltevia.Common.Outlook.Extensions
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    public static class MAPIFolderExtensions
    {
        public static MailAddress GetOwnerSmtpAddress(this Outlook.MAPIFolder folder)
        {
            return FolderOwnerResolver.RetrieveOwningMailboxSmtpAddress(folder);
        }

        public static Outlook.MAPIFolder ReloadFromSession(this Outlook.MAPIFolder folder)
        {
            using (var helper = new COMHelper())
            {
                Outlook.NameSpace session = folder.Session;
                helper.Add(session);
                // GetFolderFromID uses the entry ID and store ID pair to find the folder again, so
                // the caller receives a separate folder object for the same folder and owns it.
                return session.GetFolderFromID(folder.EntryID, folder.StoreID);
            }
        }


        /// <summary>
        /// As folder is a late bound object, one cannot reference it again when it is released.
        /// </summary>
        public static Outlook.MAPIFolder GetNewComReference(this Outlook.MAPIFolder source)
        {
            using (var helper = new COMHelper())
            {
                var propertyAccessor = source.PropertyAccessor;
                helper.Add(propertyAccessor);
                // The cast throws InvalidCastException if the accessor's Parent is not a folder.
                return (Outlook.MAPIFolder)propertyAccessor.Parent;
            }
        }

    }
}
