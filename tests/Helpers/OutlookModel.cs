/*
 * Extension helpers that fill an Outlook NameSpace with address entries and add attendees to
 * appointments. They set MAPI properties through PropertyAccessor by tag, using names formed from
 * Tag plus a hex tag, and Bytes supplies the binary values.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace caltevia.Common.Tests
{
    /// <summary>Builds address entries, recipients and items on the Outlook stand-in.</summary>
    public static class OutlookModel
    {
        /// <summary>
        /// This is the prefix for PropertyAccessor property names, and callers append an
        /// eight-digit hex tag to it.
        /// </summary>
        public const string Tag = "http://schemas.microsoft.com/mapi/proptag/0x";

        /// <summary>
        /// Turns each pair of hex digits into one byte; for example "00CA01" gives 0x00, 0xCA,
        /// 0x01. A trailing odd digit is dropped.
        /// </summary>
        public static byte[] Bytes(string hex) =>
            Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

        public static AddressEntry Smtp(this NameSpace session, string name, string address, string id = null) =>
            session.Add(new AddressEntry { ID = id, Name = name, Address = address, Type = "SMTP" });

        public static AddressEntry Exchange(this NameSpace session, string name, string smtp, string id = null)
        {
            // The address is built from the name, so "Bob" gives an address ending in cn=Bob. A
            // null smtp leaves the entry without an SMTP property.
            var entry = session.Add(new AddressEntry { ID = id, Name = name, Address = "/o=Org/ou=Site/cn=Recipients/cn=" + name, Type = "EX" });
            if (smtp != null) entry.PropertyAccessor.SetProperty(Tag + "39FE001F", smtp);
            return entry;
        }

        /// <summary>
        /// Adds the entry by its address and resolves it, then stores flags and type under the same
        /// two tags that AddressTests reads for recipient flags and type. The default type 1 reads
        /// back as To.
        /// </summary>
        public static Recipient Attendee(this _AppointmentItem item, AddressEntry entry, long flags, long type = 1)
        {
            var recipient = item.Recipients.Add(entry.Address);
            recipient.Resolve();
            recipient.PropertyAccessor.SetProperty(Tag + "5FFD0003", flags);
            recipient.PropertyAccessor.SetProperty(Tag + "0C150003", type);
            return recipient;
        }
    }
}
