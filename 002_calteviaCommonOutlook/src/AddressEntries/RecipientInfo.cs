/*
 * Copies an Outlook recipient's address, name, address-entry type data and meeting flags into
 * plain read-only properties, so callers can use them without holding COM objects. The public
 * constructor reads both the Recipient and its AddressEntry. The internal factory builds the same
 * shape from an organizer's AddressEntry alone and fills fixed values for the fields only a
 * recipient carries. SMTP resolution happens only when the caller asks for it, because it is a
 * separate lookup.
 */
using caltevia.Common.Core;
using caltevia.Common.MAPI;
using caltevia.Common.Outlook.AddressEntries;
using caltevia.Common.Outlook.Extensions;

namespace caltevia.Common.Outlook.AddressEntries
{
    public class RecipientInfo
    {
        /// <summary>
        /// Stays null unless resolveSmtpAddress (or resolveSmtpAddresses upstream) was true, since
        /// GetSmtpAddress is called only then.
        /// </summary>
        public System.Net.Mail.MailAddress SmtpAddress { get; private set; }
        public string Name { get; private set; }
        public bool IsOrganizer { get; private set; }
        public bool IsDeletedOnCurrentException { get; private set; }
        public bool IsSendable { get; private set; }
        public bool IsResolved { get; private set; }
        public bool HasAlreadyBeenSubmitted { get; private set; }
        public string OriginalAddress { get; private set; }
        public AddressEntryType OriginalAddressEntryType { get; private set; }
        public string OriginalAddressEntryTypeRaw { get; private set; }
        public Microsoft.Office.Interop.Outlook.OlAddressEntryUserType OriginalAddressEntryUserType { get; private set; }
        public RecipientType RecipientType { get; private set; }
        public AddressEntryObjectType AddressEntryObjectType { get; private set; }

        public RecipientInfo(Microsoft.Office.Interop.Outlook.Recipient recipient, bool resolveSmtpAddress = false)
        {
            // The PropertyAccessor and AddressEntry fetched here are registered with the COMHelper
            // scoped to this using block; the recipient itself belongs to the caller.
            using (var helper = new COMHelper())
            {
                var props = recipient.PropertyAccessor;
                helper.Add(props);
                var addressEntry = recipient.AddressEntry;
                helper.Add(addressEntry);
                if (resolveSmtpAddress)
                {
                    this.SmtpAddress = recipient.GetSmtpAddress();
                }
                this.OriginalAddress = recipient.Address;
                this.Name = recipient.Name;
                this.OriginalAddressEntryType = addressEntry.GetAddressEntryType();
                this.OriginalAddressEntryTypeRaw = addressEntry.Type;
                this.OriginalAddressEntryUserType = addressEntry.AddressEntryUserType;
                this.AddressEntryObjectType = addressEntry.GetAddressEntryObjectType();
                // The flags are read once and tested bit by bit; e.g. flags with Organizer and
                // Sendable set give IsOrganizer and IsSendable true and
                // IsDeletedOnCurrentException false.
                var flags = recipient.GetRecipientFlags();
                this.IsOrganizer = flags.HasFlag(RecipientFlags.Organizer);
                this.IsDeletedOnCurrentException = flags.HasFlag(RecipientFlags.ExceptionalDeleted);
                this.IsSendable = flags.HasFlag(RecipientFlags.Sendable);
                this.RecipientType = recipient.GetRecipientType();
                this.HasAlreadyBeenSubmitted = recipient.GetHasBeenSubmitted();
                this.IsResolved = recipient.Resolved;
            }
        }

        /// <summary>
        /// Used only by CreateFromOrganizerAddressEntry, which assigns each property itself.
        /// </summary>
        private RecipientInfo()
        {
        }

        /// <summary>
        /// An address entry has no recipient flags, recipient type or submission state, so those
        /// are filled with fixed values below instead of being read.
        /// </summary>
        internal static RecipientInfo CreateFromOrganizerAddressEntry(Microsoft.Office.Interop.Outlook.AddressEntry addressEntry, bool resolveSmtpAddress = false)
        {
            var recipientInfo = new RecipientInfo();
            using(var helper = new COMHelper())
            {
                var props = addressEntry.PropertyAccessor;
                helper.Add(props);

                if (resolveSmtpAddress)
                {
                    recipientInfo.SmtpAddress = addressEntry.GetSmtpAddress();
                }
                recipientInfo.OriginalAddress = addressEntry.Address;
                recipientInfo.Name = addressEntry.Name;
                recipientInfo.OriginalAddressEntryType = addressEntry.GetAddressEntryType();
                recipientInfo.OriginalAddressEntryTypeRaw = addressEntry.Type;
                recipientInfo.OriginalAddressEntryUserType = addressEntry.AddressEntryUserType;
                // Fixed values: the entry is marked as a resolved, unsubmitted To organizer with
                // the default object type, while IsSendable and IsDeletedOnCurrentException stay
                // false.
                recipientInfo.AddressEntryObjectType = AddressEntryObjectType.Default;
                recipientInfo.IsOrganizer = true;
                recipientInfo.IsResolved = true;
                recipientInfo.RecipientType = Common.Outlook.RecipientType.To;
                recipientInfo.HasAlreadyBeenSubmitted = false;
            }
            return recipientInfo;
        }
    }
}
