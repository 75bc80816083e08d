/*
 * Checks how recipient snapshots are built from a fake appointment's attendees. It covers SMTP
 * resolution on request, organizer detection, and which recipients count as actual remote
 * recipients. It also checks the order of sources for an appointment's organizer: an attendee,
 * then the sent-representing entry id, then the session's current user.
 */
using System.Linq;
using caltevia.Common.Outlook;
using caltevia.Common.Outlook.Extensions;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using static caltevia.Common.Tests.OutlookModel;

namespace caltevia.Common.Tests.Outlook
{
    public class RecipientsTests
    {
        readonly NameSpace session = new NameSpace();
        readonly _AppointmentItem meeting;

        /// <summary>
        /// Each test gets its own session and appointment because xUnit constructs the class per
        /// test.
        /// </summary>
        public RecipientsTests()
        {
            meeting = session.Add(new _AppointmentItem());
        }

        [Fact]
        public void RecipientsInfo_SnapshotsEachRecipient()
        {
            meeting.Attendee(session.Exchange("Olga", "olga@example.com"), 0x103);
            // The trailing argument 2 is expected to come back as RecipientType.Cc.
            meeting.Attendee(session.Smtp("Paul", "paul@example.com"), 0x101, 2);
            meeting.Attendee(session.Smtp("Rita", "rita@example.com"), 0x121);

            // Passing true resolves SMTP addresses; the last assertion shows SmtpAddress stays
            // null without it.
            var info = new RecipientsInfo(meeting.Recipients, true);

            Assert.Equal(new[] { "olga@example.com", "paul@example.com", "rita@example.com" }, info.Recipients.Select(r => r.SmtpAddress.Address));
            var olga = info.Recipients[0];
            Assert.True(olga.IsOrganizer && olga.IsSendable && olga.IsResolved);
            Assert.Equal(AddressEntryType.Exchange, olga.OriginalAddressEntryType);
            Assert.Equal(RecipientType.Cc, info.Recipients[1].RecipientType);
            Assert.True(info.Recipients[2].IsDeletedOnCurrentException);
            // Only Paul remains as an actual remote recipient: the organizer and the attendee
            // flagged as deleted on the current exception are left out.
            Assert.Equal("Paul", info.ActualRemoteRecipients.Single().Name);
            Assert.Null(new RecipientsInfo(meeting.Recipients).Recipients[0].SmtpAddress);
        }

        [Fact]
        public void AppointmentRecipients_OrganizerAmongTheRecipients()
        {
            meeting.Attendee(session.Smtp("Paul", "paul@example.com"), 0x101);
            meeting.Attendee(session.Exchange("Olga", "olga@example.com"), 0x103);

            var info = (AppointmentItemRecipientsInfo)meeting.GetRecipientsInfo(true);

            Assert.True(info.WasOrganizerAmongRecipients);
            Assert.Equal("olga@example.com", info.Organizer.SmtpAddress.Address);
            // The organizer is the same snapshot object as its entry in Recipients, not a separate
            // copy.
            Assert.Same(info.Organizer, info.Recipients[1]);
            Assert.Equal("Paul", info.ActualRemoteRecipients.Single().Name);
        }

        [Fact]
        public void AppointmentRecipients_OrganizerFromTheSentRepresentingEntryId()
        {
            meeting.Attendee(session.Smtp("Paul", "paul@example.com"), 0x101);
            // Olga exists only in the session under this id, not as an attendee, so she can only
            // be found through the sent-representing entry id set next.
            session.Exchange("Olga", "olga@example.com", id: "0A0B");
            meeting.PropertyAccessor.SetProperty(AppointmentItemExtensions.PR_SENT_REPRESENTING_ENTRYID, Bytes("0A0B"));

            Assert.Equal("Olga", meeting.GetOrganizer().Name);
            var info = new AppointmentItemRecipientsInfo(meeting, true);
            Assert.False(info.WasOrganizerAmongRecipients);
            // A found organizer who was not an attendee is inserted at index 0, bringing the count
            // to two.
            Assert.Same(info.Organizer, info.Recipients[0]);
            Assert.Equal("olga@example.com", info.Organizer.SmtpAddress.Address);
            Assert.Equal(2, info.Recipients.Count);
        }

        [Fact]
        public void AppointmentRecipients_FallBackToTheCurrentUser()
        {
            meeting.Attendee(session.Smtp("Paul", "paul@example.com"), 0x101);
            // No attendee is the organizer and no sent-representing id is set, so the organizer
            // falls back to the current user, added as a To recipient.
            session.CurrentUser = session.CreateRecipient(session.Exchange("Me", "me@example.com").Name);

            var info = new AppointmentItemRecipientsInfo(meeting);

            Assert.Equal("Me", info.Organizer.Name);
            Assert.Equal(RecipientType.To, info.Organizer.RecipientType);
            Assert.Equal("Paul", info.ActualRemoteRecipients.Single().Name);
        }
    }
}
