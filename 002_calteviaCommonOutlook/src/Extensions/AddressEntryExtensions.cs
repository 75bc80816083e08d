/*
 * Classifies Outlook address entries in two ways. GetAddressEntryType maps the entry's Type string
 * to AddressEntryType. GetAddressEntryObjectType reads the address book object type property to
 * tell mail users, distribution lists, rooms and equipment apart. GetSmtpAddress passes the entry
 * to AddressEntryResolver, which calls GetAddressEntryType to choose between an Exchange property
 * lookup and the plain Address. Each display-type constant is checked against both the low byte
 * and the second byte of the property value, in a fixed order.
 */
using System;
using System.Net.Mail;
using caltevia.Common.Outlook.Helper;
using caltevia.Common.Core.Logging;
using caltevia.Common.Outlook.AddressEntries;
using caltevia.Common.Core;

namespace caltevia.Common.Outlook.Extensions
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    public static class AddressEntryExtensions
    {
        static readonly LogProviderLogger _logger = new LogProviderLogger("AddressEntryExtensions");

        /// <summary>
        /// Display-type codes that are compared with each extracted byte; the two masks at the end
        /// of the list pick out the second byte and the low byte.
        /// </summary>
        const ulong MapiDisplayTypeExDtAgent = 3UL;
        const ulong MapiDisplayTypeExDtDistlist = 1UL;
        const ulong MapiDisplayTypeExDtEquipment = 8UL;
        const ulong MapiDisplayTypeExDtMailuser = 0UL;
        const ulong MapiDisplayTypeExDtRoom = 7UL;
        const ulong MapiDisplayTypeExDtSecDistlist = 9UL;
        const ulong MapiDisplayTypeExDtMaskRemote = 0xFF00UL;
        const ulong MapiDisplayTypeExDtMaskLocal = 0xFFUL;

        public static MailAddress GetSmtpAddress(this Outlook.AddressEntry addressEntry)
        {
            return AddressEntryResolver.ResolveToSmtpAddress(addressEntry);
        }

        public static AddressEntryType GetAddressEntryType(this Outlook.AddressEntry addressEntry)
        {
            // ToUpperInvariant makes the match case-insensitive, so "ex" or "Smtp" map like "EX"
            // and "SMTP", and unknown strings fall to Other; a null Type throws here instead of
            // reaching the default.
            switch (addressEntry.Type.ToUpperInvariant())
            {
                case "EX":
                    return AddressEntryType.Exchange;
                case "SMTP":
                    return AddressEntryType.Smtp;
                case "X400":
                    return AddressEntryType.X400;
                case "X500":
                    return AddressEntryType.X500;
                default:
                    return AddressEntryType.Other;
            }
        }



        public static AddressEntryObjectType GetAddressEntryObjectType(this Outlook.AddressEntry addressEntry)
        {
            // The helper holds the property accessor for the length of the using block; the entry
            // itself belongs to the caller and is not added.
            using (var helper = new caltevia.Common.Core.COMHelper())
            {
                try
                {
                    int pidTagAddressBookObjectTypeValue = 0;
                    Outlook.PropertyAccessor propertyAccessor = addressEntry.PropertyAccessor;
                    helper.Add(propertyAccessor);

                    // A missing property, or one that cannot be converted to int, gives Unknown.
                    if (!propertyAccessor.TryGetProperty<int>("http://schemas.microsoft.com/mapi/proptag/0x39050003", out pidTagAddressBookObjectTypeValue))
                    {
                        return AddressEntryObjectType.Unknown;
                    }

                    // The PT_LONG is signed; its 32 bits are taken as they are, so a value with
                    // 0x80000000 set (the remote byte is valid) keeps both bytes.
                    ulong pidTagAddressBookObjectTypeBits = unchecked((uint)pidTagAddressBookObjectTypeValue);

                    // Worked example: 0x107 gives a local byte of 0x107 & 0xFF = 7 and a remote
                    // byte of (0x107 & 0xFF00) >> 8 = 1.
                    ulong pidTagAddressBookObjectTypeBitsMapiDisplayTypeExource = pidTagAddressBookObjectTypeBits & MapiDisplayTypeExDtMaskLocal;
                    ulong pidTagAddressBookObjectTypeBitsMapiDisplayTypeExSource = (pidTagAddressBookObjectTypeBits & MapiDisplayTypeExDtMaskRemote) >> 8;

                    // The tests run in this order and the first match wins, so when the bytes
                    // disagree the earlier kind is returned; 0x107 gives DistributionList, because
                    // the distribution list test for remote 1 comes before the room test for local
                    // 7.
                    if (pidTagAddressBookObjectTypeBitsMapiDisplayTypeExource == MapiDisplayTypeExDtAgent || pidTagAddressBookObjectTypeBitsMapiDisplayTypeExSource == MapiDisplayTypeExDtAgent)
                    {
                        return AddressEntryObjectType.DynamicDistributionList;
                    }

                    if (pidTagAddressBookObjectTypeBitsMapiDisplayTypeExource == MapiDisplayTypeExDtDistlist || pidTagAddressBookObjectTypeBitsMapiDisplayTypeExSource == MapiDisplayTypeExDtDistlist)
                    {
                        return AddressEntryObjectType.DistributionList;
                    }

                    if (pidTagAddressBookObjectTypeBitsMapiDisplayTypeExource == MapiDisplayTypeExDtEquipment || pidTagAddressBookObjectTypeBitsMapiDisplayTypeExSource == MapiDisplayTypeExDtEquipment)
                    {
                        return AddressEntryObjectType.Equipment;
                    }

                    if (pidTagAddressBookObjectTypeBitsMapiDisplayTypeExource == MapiDisplayTypeExDtRoom || pidTagAddressBookObjectTypeBitsMapiDisplayTypeExSource == MapiDisplayTypeExDtRoom)
                    {
                        return AddressEntryObjectType.RoomResource;
                    }

                    if (pidTagAddressBookObjectTypeBitsMapiDisplayTypeExource == MapiDisplayTypeExDtSecDistlist || pidTagAddressBookObjectTypeBitsMapiDisplayTypeExSource == MapiDisplayTypeExDtSecDistlist)
                    {
                        return AddressEntryObjectType.SecurityDistributionList;
                    }

                    // Because the mail user code is zero, a value with either byte equal to 0 that
                    // matched nothing earlier returns Default; 0x06 (local 6, remote 0) gives
                    // Default, while 0x0506 matches nothing and falls through to Unknown.
                    if (pidTagAddressBookObjectTypeBitsMapiDisplayTypeExource == MapiDisplayTypeExDtMailuser || pidTagAddressBookObjectTypeBitsMapiDisplayTypeExSource == MapiDisplayTypeExDtMailuser)
                    {
                        return AddressEntryObjectType.Default;
                    }

                }

                
                catch (Exception exception)
                {
                    // A failure in any of the COM calls is logged here and becomes Unknown through
                    // the return below, so it never reaches the caller.
                    _logger.ErrorException("Unexpected error in GetAddressEntryObjectType.", exception);
                }

                // Reached after a logged exception, and when neither byte equals any of the six
                // codes.
                return AddressEntryObjectType.Unknown;
            }
        }

    }
}
