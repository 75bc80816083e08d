/*
 * Checks SMTP address resolution, address entry type mapping and the decoding of recipient
 * properties against a NameSpace filled through OutlookModel. xUnit builds a new AddressTests for
 * each test, so every test gets a fresh session. Entries are linked by ID: a binary property
 * holding Bytes(id) lets the resolver reach the entry whose ID is that hex string.
 */
using caltevia.Common.Outlook;
using caltevia.Common.Outlook.AddressEntries;
using caltevia.Common.Outlook.Extensions;
using caltevia.Common.Outlook.Helper;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using static caltevia.Common.Tests.OutlookModel;

namespace caltevia.Common.Tests.Outlook
{
    public class AddressTests
    {
        readonly NameSpace session = new NameSpace();

        [Fact]
        public void GetSmtpAddress_OfSmtpAndExchangeEntriesAndRecipients()
        {
            // An SMTP entry gives its own address, and an Exchange entry gives the SMTP property
            // set by OutlookModel.Exchange. A recipient created from the name Bob resolves to that
            // Exchange entry and gives the same address.
            Assert.Equal("ann@example.com", session.Smtp("Ann", "ann@example.com").GetSmtpAddress().Address);
            var bob = session.Exchange("Bob", "bob@example.com");
            Assert.Equal("bob@example.com", AddressEntryResolver.ResolveToSmtpAddress(bob).Address);
            Assert.Equal("bob@example.com", session.CreateRecipient("Bob").GetSmtpAddress().Address);
        }

        [Fact]
        public void GetSmtpAddress_FollowsAnOutlookContactThroughItsEmail1EntryId()
        {
            session.Exchange("Carol", "carol@example.com", id: "00CA01");
            var contact = session.Add(new AddressEntry { Name = "Carol (contact)", Type = "EX", AddressEntryUserType = OlAddressEntryUserType.olOutlookContactAddressEntry });
            // This binary value equals Bytes of Carol's ID, while the contact's own SMTP property
            // holds a different address. The expected result shows that the linked entry takes
            // precedence.
            contact.PropertyAccessor.SetProperty(Tag + "3A120102", Bytes("00CA01"));
            contact.PropertyAccessor.SetProperty(Tag + "39FE001F", "wrong@example.com");

            Assert.Equal("carol@example.com", contact.GetSmtpAddress().Address);
        }

        [Fact]
        public void GetSmtpAddress_WithoutAtSignGivesNull()
        {
            // A result without an @ counts as no SMTP address. An SMTP-type entry holding a path,
            // an Exchange entry without its SMTP property and an X400 entry all give null.
            Assert.Null(session.Smtp("X", "/o=Org/cn=X").GetSmtpAddress());
            Assert.Null(session.Exchange("NoSmtp", null).GetSmtpAddress());
            Assert.Null(session.Add(new AddressEntry { Type = "X400", Address = "c=DE;a= ;p=Org;s=Ann" }).GetSmtpAddress());
        }

        [Fact]
        public void ResolveSender_UsesTheSenderSmtpPropertyElseTheSenderEntryId()
        {
            var mail = session.Add(new MailItem());
            // A sender value that contains @ is returned as it is.
            mail.PropertyAccessor.SetProperty(Tag + "5D01001F", "sender@example.com");
            Assert.Equal("sender@example.com", AddressEntryResolver.ResolveSenderToSmtpAddress(mail).Address);

            session.Exchange("Dave", "dave@example.com", id: "00DA");
            var other = session.Add(new MailItem());
            // The sender value "Dave" has no @, so the resolver follows the sender entry ID bytes
            // to the entry with ID 00DA instead.
            other.PropertyAccessor.SetProperty(Tag + "5D01001F", "Dave");
            other.PropertyAccessor.SetProperty(Tag + "0C190102", Bytes("00DA"));
            Assert.Equal("dave@example.com", AddressEntryResolver.ResolveSenderToSmtpAddress(other).Address);
        }

        [Fact]
        public void GetAddressEntryType_MapsTheTypeIgnoringCase()
        {
            // Type strings match regardless of case, and an unlisted type such as FAX maps to
            // Other.
            foreach (var (type, expected) in new[] { ("ex", AddressEntryType.Exchange), ("SMTP", AddressEntryType.Smtp),
                         ("X400", AddressEntryType.X400), ("x500", AddressEntryType.X500), ("FAX", AddressEntryType.Other) })
                Assert.Equal(expected, new AddressEntry { Type = type }.GetAddressEntryType());
        }

        [Fact]
        public void GetAddressEntryObjectType_ReadsTheLowAndTheHighByte()
        {
            // The code can sit in either the low byte or the second byte, so 0x0100 and 0x0001
            // both give DistributionList. 0x80000706, with the top bit and both bytes set, still
            // gives RoomResource, while 0x0605 gives Unknown. A missing property also gives
            // Unknown.
            foreach (var (bits, expected) in new[] {
                         (0x0000, AddressEntryObjectType.Default), (0x0100, AddressEntryObjectType.DistributionList),
                         (0x0001, AddressEntryObjectType.DistributionList), (0x0300, AddressEntryObjectType.DynamicDistributionList),
                         (0x0003, AddressEntryObjectType.DynamicDistributionList), (0x0700, AddressEntryObjectType.RoomResource),
                         (0x0007, AddressEntryObjectType.RoomResource), (0x0800, AddressEntryObjectType.Equipment),
                         (0x0008, AddressEntryObjectType.Equipment), (0x0900, AddressEntryObjectType.SecurityDistributionList),
                         (0x0009, AddressEntryObjectType.SecurityDistributionList), (0x0605, AddressEntryObjectType.Unknown),
                         (unchecked((int)0x80000706), AddressEntryObjectType.RoomResource) })
            {
                var entry = new AddressEntry();
                entry.PropertyAccessor.SetProperty(Tag + "39050003", bits);
                Assert.Equal(expected, entry.GetAddressEntryObjectType());
            }
            Assert.Equal(AddressEntryObjectType.Unknown, new AddressEntry().GetAddressEntryObjectType());
        }

        /// <summary>
        /// Builds a recipient with no parent and only the properties passed in; a null argument
        /// leaves that property unset.
        /// </summary>
        static Recipient WithProperties(int? flags, int? type)
        {
            var recipient = new Recipient(null, "r");
            if (flags.HasValue) recipient.PropertyAccessor.SetProperty(Tag + "5FFD0003", flags.Value);
            if (type.HasValue) recipient.PropertyAccessor.SetProperty(Tag + "0C150003", type.Value);
            return recipient;
        }

        [Fact]
        public void RecipientFlags_CombineDistinctBits()
        {
            // 0x103 and 0x130 share bit 0x100 and the flag OriginalAttendee, and each of their
            // other set bits adds its own flag. 0x100 alone does not bring ExceptionalDeleted, and
            // no property at all gives None.
            Assert.Equal(RecipientFlags.Sendable | RecipientFlags.Organizer | RecipientFlags.OriginalAttendee, WithProperties(0x103, null).GetRecipientFlags());
            Assert.Equal(RecipientFlags.OriginalAttendee | RecipientFlags.ExceptionalDeleted | RecipientFlags.ExceptionalResponse, WithProperties(0x130, null).GetRecipientFlags());
            Assert.False(WithProperties(0x100, null).GetRecipientFlags().HasFlag(RecipientFlags.ExceptionalDeleted));
            Assert.Equal(RecipientFlags.None, WithProperties(null, null).GetRecipientFlags());
        }

        [Fact]
        public void RecipientType_AndSubmittedBit()
        {
            Assert.Equal(RecipientType.To, WithProperties(null, 1).GetRecipientType());
            // The 0x10000000 bit does not hide the low value, so 0x10000002 is still Cc.
            // 0x10000000 on its own gives P1, and an unmapped 7 gives Unknown.
            Assert.Equal(RecipientType.Cc, WithProperties(null, 0x10000002).GetRecipientType());
            Assert.Equal(RecipientType.Bcc, WithProperties(null, 3).GetRecipientType());
            Assert.Equal(RecipientType.P1, WithProperties(null, 0x10000000).GetRecipientType());
            Assert.Equal(RecipientType.Unknown, WithProperties(null, 7).GetRecipientType());
            Assert.Equal(RecipientType.Unknown, WithProperties(null, null).GetRecipientType());

            // The top bit 0x80000000 marks the recipient as submitted. Type 1 without that bit, or
            // no property at all, gives false.
            Assert.True(WithProperties(null, unchecked((int)0x80000001)).GetHasBeenSubmitted());
            Assert.False(WithProperties(null, 1).GetHasBeenSubmitted());
            Assert.False(WithProperties(null, null).GetHasBeenSubmitted());
        }
    }
}
