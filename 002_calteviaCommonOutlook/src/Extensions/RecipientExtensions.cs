/*
 * Translates an Outlook recipient into plain .NET values: an SMTP address, a set of status flags,
 * a recipient kind and a submitted bit. Each method takes a COM object from the recipient (its
 * AddressEntry or PropertyAccessor) and registers it with a COMHelper inside a using block, so the
 * helper is disposed on every exit path, early returns included. The flag methods read a MAPI
 * property by proptag URL, then test bits against the private constants. When the property cannot
 * be read, they fall back to None, Unknown or false.
 */
namespace caltevia.Common.Outlook.Extensions
{
    using System;
    using System.Net.Mail;

    using Microsoft.Office.Interop.Outlook;

    using caltevia.Common.Core;

    // https://msdn.microsoft.com/de-de/library/ee219550.aspx
    // http://www.slipstick.com/developer/read-the-pst-without-outlook/
    // http://stackoverflow.com/questions/11343399/outlook-view-sender-email-address
    // http://www.outlookcode.com/d/recips.htm

    /// <summary/>
    public static class RecipientExtensions
    {
        // http://stackoverflow.com/questions/6796616/get-sender-email-address-when-sender-is-an-exchange-user
        private const Int64 MapiRecipientFlagsSendable              = 0x00000001;
        /// <summary>
        /// These bit masks are tested independently, so several may be set at once; bits with no
        /// constant here (such as 0x4) are ignored.
        /// </summary>
        private const Int64 MapiRecipientFlagsOrganizer             = 0x00000002;
        private const Int64 MapiRecipientFlagsExceptionalResponse   = 0x00000010;
        private const Int64 MapiRecipientFlagsExceptionalDelete     = 0x00000020;
        private const Int64 MapiRecipientFlagsOriginal              = 0x00000100;

        // https://msdn.microsoft.com/en-us/library/office/cc842295.aspx
        private const Int64 MapiRecipientTypeTo     = 0x00000001;
        private const Int64 MapiRecipientTypeCc     = 0x00000002;
        private const Int64 MapiRecipientTypeBcc    = 0x00000003;
        private const Int64 MapiRecipientTypeP1     = 0x10000000;
        /// <summary>
        /// The low four bits hold the To, Cc or Bcc code as a number rather than as separate flags,
        /// so they are compared for equality after masking, not bit by bit.
        /// </summary>
        private const Int64 MapiRecipientTypeMask   = 0x0000000F;

        /// <summary>
        /// Casting through Int32 makes this value negative, so as an Int64 it has bit 31 and every
        /// higher bit set; a test against it passes only when flags carries all of those bits.
        /// </summary>
        private const Int64 MapiRecipientTypeSubmitted = unchecked((Int32)0x80000000);

        /// <summary>
        /// Gets the SMTP address for the <paramref name="recipient"/>.
        /// Works for SMTP and Exchange entries. Returns null if failed.
        /// </summary>
        public static MailAddress GetSmtpAddress(this Recipient recipient)
        {
            using (var resMan = new COMHelper())
            {
                // The entry is registered before the call so that it falls under the helper's
                // disposal scope.
                var entry = recipient.AddressEntry;
                resMan.Add(entry);
                // The result, including any failure value, comes from the AddressEntry overload of
                // GetSmtpAddress.
                return entry.GetSmtpAddress();
            }
        }

        /// <summary>
        /// Gets the status flags of this <paramref name="recipient"/>.
        /// Returns None if failed.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public static RecipientFlags GetRecipientFlags(this Recipient recipient)
        {
            using (var resMan = new COMHelper())
            {
                Int64 flags = 0;
                var accessor = recipient.PropertyAccessor;
                resMan.Add(accessor);
                // A failed read returns None rather than throwing, so an unreadable property and a
                // recipient with no flags look the same to callers.
                if (!accessor.TryGetProperty("http://schemas.microsoft.com/mapi/proptag/0x5FFD0003", out flags))
                { return RecipientFlags.None; }
                RecipientFlags result = RecipientFlags.None;
                // For example, flags 0x11 maps to Sendable plus ExceptionalResponse.
                if ((flags & MapiRecipientFlagsSendable) == MapiRecipientFlagsSendable)
                { result |= RecipientFlags.Sendable; }
                if ((flags & MapiRecipientFlagsOrganizer) == MapiRecipientFlagsOrganizer)
                { result |= RecipientFlags.Organizer; }
                if ((flags & MapiRecipientFlagsExceptionalResponse) == MapiRecipientFlagsExceptionalResponse)
                { result |= RecipientFlags.ExceptionalResponse; }
                if ((flags & MapiRecipientFlagsExceptionalDelete) == MapiRecipientFlagsExceptionalDelete)
                { result |= RecipientFlags.ExceptionalDeleted; }
                if ((flags & MapiRecipientFlagsOriginal) == MapiRecipientFlagsOriginal)
                { result |= RecipientFlags.OriginalAttendee; }
                return result;
            }
        }

        /// <summary>
        /// Gets the RecipientType of this recipient.
        /// </summary>
        public static RecipientType GetRecipientType(this Recipient recipient)
        {
            using (var resMan = new COMHelper())
            {
                Int64 flags = 0;
                var accessor = recipient.PropertyAccessor;
                resMan.Add(accessor);
                // GetHasBeenSubmitted reads this same tag for its own bit.
                if (!accessor.TryGetProperty("http://schemas.microsoft.com/mapi/proptag/0x0C150003", out flags))
                { return RecipientType.Unknown; }
                // For example, 0x10000002 masks to 2 and returns Cc, so the P1 test is never
                // reached; 0x10000000 masks to 0 and falls through to P1.
                Int64 type = flags & MapiRecipientTypeMask;
                if (type == MapiRecipientTypeTo)
                { return RecipientType.To; }
                if (type == MapiRecipientTypeCc)
                { return RecipientType.Cc; }
                if (type == MapiRecipientTypeBcc)
                { return RecipientType.Bcc; }
                if ((flags & MapiRecipientTypeP1) == MapiRecipientTypeP1)
                { return RecipientType.P1; }
            }
            // Reached when the masked code is not 1, 2 or 3 and the P1 bit is clear.
            return RecipientType.Unknown;
        }

        /// <summary>
        /// Gets whether this recipient was submitted.
        /// </summary>
        public static bool GetHasBeenSubmitted(this Recipient recipient)
        {
            using (var resMan = new COMHelper())
            {
                Int64 flags = 0;
                var accessor = recipient.PropertyAccessor;
                resMan.Add(accessor);
                if (!accessor.TryGetProperty("http://schemas.microsoft.com/mapi/proptag/0x0C150003", out flags))
                { return false; }
                // The whole mask must be matched, not just any one of its bits.
                return (flags & MapiRecipientTypeSubmitted) == MapiRecipientTypeSubmitted;
            }
        }
    }
}
