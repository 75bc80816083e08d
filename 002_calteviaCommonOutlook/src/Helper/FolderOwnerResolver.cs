/*
 * Finds the SMTP address of the mailbox that owns a folder, based on a provider identifier read
 * from the folder as hex text. For the primary-user provider it returns the current user's SMTP
 * address. For the delegate provider it extracts a zero-terminated ASCII string from the folder's
 * binary entry ID and resolves it as a recipient. Any other provider gives null. A null folder
 * returns null at once, and exceptions raised inside the lookup are caught and become null.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Mail;
using caltevia.Common.Core.Logging;
using caltevia.Common.Core;
using caltevia.Common.Outlook.Extensions;

namespace caltevia.Common.Outlook.Helper
{
	using Outlook = Microsoft.Office.Interop.Outlook;

	public static class FolderOwnerResolver
	{
        private static readonly LogProviderLogger _logger = new LogProviderLogger("FolderOwnerResolver");

		//!!!!!!!!!!!! The following values might not be backward compatible...
        private const string ProviderPropertyName = "http://schemas.microsoft.com/mapi/proptag/0x34140102";
        private const string EntryIdPropertyName = "http://schemas.microsoft.com/mapi/proptag/0x0FFB0102";
		private const string ProviderPrimaryUserGuid = "5494A1C0297F101BA58708002B2A2517"; //Primary store identifier
		private const string ProviderDelegateGuid = "9EB4770074E411CE8C5E00AA004254E2"; //Provider Delegate...

		public static MailAddress RetrieveOwningMailboxSmtpAddress(Outlook.MAPIFolder folder)
		{
            if(folder == null)
			{
                return null;
			}

            using (var helper = new COMHelper())
            {
                try
                {
                    Outlook.NameSpace session = folder.Session;
                    helper.Add(session);
                    Outlook.PropertyAccessor propertyAccessor = folder.PropertyAccessor;
                    helper.Add(propertyAccessor);
                    // The provider value comes back as hex text and is compared with the two
                    // constants using ordinary string equality, so case and length must match
                    // exactly.
                    string providerGuid = propertyAccessor.BinaryToString(propertyAccessor.GetProperty(ProviderPropertyName));
                    if (providerGuid == ProviderPrimaryUserGuid)
                    {
                        try
                        {
                            // Any failure while reading the current user is caught and returns
                            // null, with nothing logged.
                            Outlook.Recipient currentUser = session.CurrentUser;
                            helper.Add(currentUser);
                            Outlook.AddressEntry currentUserAddressEntry = currentUser.AddressEntry;
                            helper.Add(currentUserAddressEntry);
                            return currentUserAddressEntry.GetSmtpAddress();
                        }
                        catch (System.Exception)
                        {
                            return null;
                        }
                    }
                    if (providerGuid == ProviderDelegateGuid)
                    {
                        // If the value is not a byte array this cast throws, and the outer catch
                        // turns that into null.
                        byte[] pidTagEntryIdBytes = (byte[])propertyAccessor.GetProperty(EntryIdPropertyName);

                        // Hack from:
                        // http://social.technet.microsoft.com/Forums/en-US/outlookdevelopment/thread/23b32967-ddad-41b2-af04-0ab6bde33ef8/
                        int startIndex = 63;
                        // Worked example: for a 100-byte ID whose bytes 63 to 69 are non-zero and
                        // byte 70 is zero, this loop stops at 70, the increment below moves to 71,
                        // and the copy loop then takes bytes from 71 up to the next zero or the
                        // end; an ID of 63 bytes or fewer skips the loop and fails the length
                        // check below.
                        while (startIndex < pidTagEntryIdBytes.Length && pidTagEntryIdBytes[startIndex] != 0)
                        {
                            // iterate till there aren't any non-zero bytes
                            startIndex++;
                        }

                        startIndex++; // SMTP address always starts after a 0)

                        // This check also catches an ID with no zero byte after the start: the
                        // loop runs to Length, the increment goes past it, and null is returned.
                        if (startIndex >= pidTagEntryIdBytes.Length)
                        {
                            return null; //no owning address found
                        }
                        // string result, multiple bytes per character

                        byte[] legacyExchangeDnBytes = new byte[pidTagEntryIdBytes.Length - startIndex + 1];
                        int j = 0;

                        while (startIndex < pidTagEntryIdBytes.Length && pidTagEntryIdBytes[startIndex] != 0)
                        {
                            // iterate till there aren't any non-zero bytes
                            legacyExchangeDnBytes[j] = pidTagEntryIdBytes[startIndex];
                            startIndex++;
                            j++;
                        }

                        // ASCII decoding replaces any byte above 127 with '?'.
                        string lexDn = System.Text.Encoding.ASCII.GetString(legacyExchangeDnBytes, 0, j);
                        return GetSmtpAddressFromLegacyExchangeDn(lexDn, session);
                    }
                    return null;
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
		}

        private static MailAddress GetSmtpAddressFromLegacyExchangeDn(string legacyExchangeDn, Outlook.NameSpace session)
        {
            using (var helper = new COMHelper())
            {
                try
                {
                    // The decoded string is used as the recipient name, and the recipient's
                    // AddressEntry goes to GetSmtpAddress, so AddressEntryResolver's
                    // Exchange-or-Address rules decide the result.
                    Outlook.Recipient recipient = session.CreateRecipient(legacyExchangeDn);
                    helper.Add(recipient);
                    Outlook.AddressEntry resolvedEntry = recipient.AddressEntry;
                    helper.Add(resolvedEntry);
                    return resolvedEntry.GetSmtpAddress();
                }
                catch (Exception exception)
                {
                    // The error is logged and the method falls through to return null.
                    _logger.ErrorException("Unexpected error in GetSmtpAddressFromLegacyExchangeDn.", exception);
                }
            }
            return null;
        }



	}
}
