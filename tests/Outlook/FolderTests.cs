/*
 * Checks how a folder's owner SMTP address is found from the provider bytes and entry ID stored on
 * the folder, and that fresh references to folders and appointments can be taken. Folder builds
 * each folder in the test's own session with a provider value and, optionally, an entry ID. One
 * provider value leads to the current user, another to the owner named inside the entry ID, and
 * other values lead to null.
 */
using System.Linq;
using System.Text;
using caltevia.Common.Core;
using caltevia.Common.Outlook.Extensions;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using static caltevia.Common.Tests.OutlookModel;

namespace caltevia.Common.Tests.Outlook
{
    public class FolderTests
    {
        /// <summary>
        /// The tag under which Folder writes the provider bytes on each folder.
        /// </summary>
        const string Provider = Tag + "34140102";
        readonly NameSpace session = new NameSpace();

        MAPIFolder Folder(string providerGuid, byte[] entryId = null)
        {
            var folder = session.Add(new MAPIFolder { EntryID = "F1", StoreID = "S1" });
            folder.PropertyAccessor.SetProperty(Provider, Bytes(providerGuid));
            // The entry ID is stored only when a test passes one; otherwise the property stays
            // absent.
            if (entryId != null) folder.PropertyAccessor.SetProperty(Tag + "0FFB0102", entryId);
            return folder;
        }

        [Fact]
        public void OwnerOfAPrimaryStoreFolderIsTheCurrentUser()
        {
            // CurrentUser is set to a recipient for Me, and that recipient is the owner returned
            // for this provider value.
            session.CurrentUser = session.CreateRecipient(session.Smtp("Me", "me@example.com").Name);
            Assert.Equal("me@example.com", Folder("5494A1C0297F101BA58708002B2A2517").GetOwnerSmtpAddress().Address);
        }

        [Fact]
        public void OwnerOfADelegateStoreFolderComesFromTheLegacyDnInItsEntryId()
        {
            var boss = session.Exchange("Boss", "boss@example.com");
            // The entry ID is 63 filler bytes, then the ASCII text EMSMDB.DLL, a zero byte, Boss's
            // address and a closing zero byte. The owner is taken from the address after the DLL
            // name and resolved to its SMTP address.
            var entryId = Enumerable.Repeat((byte)1, 63).Concat(Encoding.ASCII.GetBytes("EMSMDB.DLL\0" + boss.Address + "\0")).ToArray();

            Assert.Equal("boss@example.com", Folder("9EB4770074E411CE8C5E00AA004254E2", entryId).GetOwnerSmtpAddress().Address);
        }

        [Fact]
        public void OwnerOfOtherOrBrokenFoldersIsNull()
        {
            // An unrecognised provider, a folder of the entry-ID kind whose entry ID holds no
            // address, a folder with no properties and a null folder all give null instead of
            // throwing.
            Assert.Null(Folder("0011223344556677").GetOwnerSmtpAddress());
            Assert.Null(Folder("9EB4770074E411CE8C5E00AA004254E2", Enumerable.Repeat((byte)1, 70).ToArray()).GetOwnerSmtpAddress());
            Assert.Null(session.Add(new MAPIFolder()).GetOwnerSmtpAddress());
            Assert.Null(((MAPIFolder)null).GetOwnerSmtpAddress());
        }

        [Fact]
        public void FreshReferencesToTheSameFolderAndAppointment()
        {
            var folder = Folder("00");
            // In this session the reloaded folder and the new references are the same objects as
            // the originals, which Assert.Same checks.
            Assert.Same(folder, folder.ReloadFromSession());
            Assert.Same(folder, folder.GetNewComReference());
            var meeting = new _AppointmentItem();
            Assert.Same(meeting, meeting.GetNewComReference());
        }
    }
}
