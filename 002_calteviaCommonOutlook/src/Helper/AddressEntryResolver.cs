/*
 * Resolves Outlook address entries and mail senders to SMTP addresses. ResolveToSmtpAddress uses
 * the entry's Address unless the entry is of Exchange type. For an Exchange entry it reads the
 * primary SMTP property, first following the contact's Email1 entry ID when the entry comes from
 * an Outlook contact. ResolveSenderToSmtpAddress tries the sender SMTP property on the mail item.
 * If that gives nothing usable, it resolves the sender entry ID to a recipient and makes the same
 * Exchange-or-Address choice. A result counts only when it is non-blank and contains '@';
 * otherwise null is returned.
 */
using System;
using System.Linq;
using caltevia.Common.Core.Logging;
using System.Net.Mail;
using caltevia.Common.Core;
using caltevia.Common.Outlook.Extensions;

namespace caltevia.Common.Outlook.Helper
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    public static class AddressEntryResolver
    {
        static readonly LogProviderLogger _logger = new LogProviderLogger("AddressEntryResolver");

        //See: http://msdn.microsoft.com/en-us/library/cc842307.aspx
        //See: http://msdn.microsoft.com/en-us/library/cc815427.aspx
        private const string PidTagPrimarySmtpAddress = "http://schemas.microsoft.com/mapi/proptag/0x39FE001F";
        private const string PidTagSenderSmtpAddress = "http://schemas.microsoft.com/mapi/proptag/0x5D01001F"; //the PR_SENDER_SMTP_ADDRESS attribute

        /// <summary>
        /// The two entry-ID tags hold binary values, so they are read through BinaryToString to get
        /// the text form that GetRecipientFromID takes; the other two are cast to string.
        /// </summary>
        private const string PidTagEmail1EntryId = "http://schemas.microsoft.com/mapi/proptag/0x3A120102"; //Address book entry id
        private const string PidTagSenderEntryId = "http://schemas.microsoft.com/mapi/proptag/0x0C190102"; //the PR_SENDER_ENTRYID attribute

        public static MailAddress ResolveToSmtpAddress(Outlook.AddressEntry addressEntry)
        {
            string smtpAddress; //the resolved smtp address will be here

            // Every type other than Exchange, SMTP included, takes the entry's Address as it
            // stands.
            if (addressEntry.GetAddressEntryType() == AddressEntryType.Exchange)
            {
                smtpAddress = ResolveExchangeAddressEntryToSmtpAddress(addressEntry);

            }
            else
            {
                smtpAddress = addressEntry.Address;
            }


            // Only a value containing '@' is passed to MailAddress; that constructor still does
            // its own parsing and throws FormatException for a string it rejects, and the
            // exception is not caught here.
            if (string.IsNullOrWhiteSpace(smtpAddress) || !smtpAddress.Contains("@"))
            {
                return null;
            }

            return new MailAddress(smtpAddress);
        }

        public static MailAddress ResolveSenderToSmtpAddress(Outlook.MailItem mailItem)
        {
            string smtpAddress = GetSenderSmtpAddressFromMailItem(mailItem);

            // The SMTP property read catches its own errors and returns null, so a missing sender
            // SMTP property falls through to the entry-ID lookup below.
            if (!string.IsNullOrWhiteSpace(smtpAddress) && smtpAddress.Contains("@"))
            {
                return new MailAddress(smtpAddress);
            }

            using (var helper = new COMHelper())
            {
                Outlook.NameSpace session = mailItem.Session;
                helper.Add(session);

                // Unlike the SMTP read, this entry-ID read is not guarded: a missing property or a
                // failing GetRecipientFromID throws out of this method to the caller.
                string smtpAddressText = GetSenderEntryIdFromMailItem(mailItem);
                Outlook.Recipient addressEntry = session.GetRecipientFromID(smtpAddressText);
                helper.Add(addressEntry);
                // When Resolve returns false, the lookup is logged at Info level and ends with
                // null.
                if (!addressEntry.Resolve())
                {
                    _logger.Info("Could not resolve recipient based on exchange mail entry id.");
                    return null;
                }
                Outlook.AddressEntry addressEntry2 = addressEntry.AddressEntry;
                helper.Add(addressEntry2);

                // Same choice as in ResolveToSmtpAddress: the primary SMTP property for Exchange
                // entries, and the raw Address otherwise.
                if (addressEntry2.GetAddressEntryType() == AddressEntryType.Exchange)
                {
                    smtpAddress = GetPrimarySmtpAddressFromAddressEntry(addressEntry2);
                }
                else
                {
                    smtpAddress = addressEntry2.Address;
                }

                if (!string.IsNullOrWhiteSpace(smtpAddress) && smtpAddress.Contains("@"))
                {
                    return new MailAddress(smtpAddress);
                }
            }
            return null;
        }

        private static string ResolveExchangeAddressEntryToSmtpAddress(Outlook.AddressEntry addressEntry)
        {
            // Exchange-type entries that come from Outlook contacts are looked up again through
            // the contact's Email1 entry ID; all other Exchange entries read the primary SMTP
            // property directly.
            if (addressEntry.AddressEntryUserType == Outlook.OlAddressEntryUserType.olOutlookContactAddressEntry)
            {
                using (var helper = new COMHelper())
                {
                    Outlook.NameSpace session = addressEntry.Session;
                    helper.Add(session);

                    // Errors from this read are not caught and propagate through
                    // ResolveToSmtpAddress.
                    string eMail1EntryId = GetEMail1EntryIdFromAddressEntry(addressEntry);
                    Outlook.Recipient recipient = session.GetRecipientFromID(eMail1EntryId);
                    helper.Add(recipient);
                    if (!recipient.Resolve())
                    {
                        _logger.Info("Could not resolve recipient based on exchange mail entry id.");
                        return null;
                    }
                    Outlook.AddressEntry resolvedEntry = recipient.AddressEntry;
                    helper.Add(resolvedEntry);

                    if (resolvedEntry.GetAddressEntryType() == AddressEntryType.Exchange)
                    {
                        return GetPrimarySmtpAddressFromAddressEntry(resolvedEntry);
                    }
                    else
                    {
                        return resolvedEntry.Address;
                    }
                }
            }
            else
            {
                return GetPrimarySmtpAddressFromAddressEntry(addressEntry);
            }

        }

        private static string GetPrimarySmtpAddressFromAddressEntry(Outlook.AddressEntry addressEntry)
        {
            try
            {
                using (var helper = new COMHelper())
                {
                    Outlook.PropertyAccessor addressEntryPropertyAccessor = addressEntry.PropertyAccessor;
                    helper.Add(addressEntryPropertyAccessor);
                    // A missing property, or a value that is not a string, throws; the catch logs
                    // a warning and returns null, which callers then treat as no usable address.
                    return (string)addressEntryPropertyAccessor.GetProperty(PidTagPrimarySmtpAddress);
                }
            }
            catch (Exception exception)
            {
                _logger.WarnException("GetPrimarySmtpAddressFromAddressEntry failed - assuming unavailable.", exception);
                return null;
            }
        }

        private static string GetSenderSmtpAddressFromMailItem(Outlook.MailItem mailItem)
        {
            try
            {
                using (var helper = new COMHelper())
                {
                    Outlook.PropertyAccessor propertyAccessor = mailItem.PropertyAccessor;
                    helper.Add(propertyAccessor);
                    // Failures become null so that ResolveSenderToSmtpAddress can move on to the
                    // sender entry ID.
                    return (string)propertyAccessor.GetProperty(PidTagSenderSmtpAddress);
                }
            }
            catch (Exception exception)
            {
                _logger.WarnException("GetPrimarySmtpAddressFromAddressEntry failed - assuming unavailable.", exception);
                return null;
            }
        }

        private static string GetEMail1EntryIdFromAddressEntry(Outlook.AddressEntry addressEntry)
        {
            using (var helper = new COMHelper())
            {
                Outlook.PropertyAccessor addressEntryPropertyAccessor = addressEntry.PropertyAccessor;
                helper.Add(addressEntryPropertyAccessor);
                return addressEntryPropertyAccessor.BinaryToString(addressEntryPropertyAccessor.GetProperty(PidTagEmail1EntryId));
            }
        }

        private static string GetSenderEntryIdFromMailItem(Outlook.MailItem mailItem)
        {
            using (var helper = new COMHelper())
            {
                Outlook.PropertyAccessor addressEntryPropertyAccessor = mailItem.PropertyAccessor;
                helper.Add(addressEntryPropertyAccessor);
                // Returns the binary sender entry ID as the text form that GetRecipientFromID
                // expects.
                return addressEntryPropertyAccessor.BinaryToString(addressEntryPropertyAccessor.GetProperty(PidTagSenderEntryId));
            }
        }




    }
}
