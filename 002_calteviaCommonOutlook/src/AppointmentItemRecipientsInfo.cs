/*
 * Loads an appointment's recipients and makes sure the list has an organizer entry. The recipients
 * are read through the base class first. If none of them carries the organizer flag, the
 * appointment's organizer address entry is fetched and inserted at the front. If fetching it
 * throws, the session's current user is inserted in its place. WasOrganizerAmongRecipients tells
 * callers which case happened.
 */
using System.Linq;
using caltevia.Common.Core;
using caltevia.Common.Outlook.AddressEntries;
using caltevia.Common.Outlook.Extensions;

namespace caltevia.Common.Outlook
{
    public class AppointmentItemRecipientsInfo : RecipientsInfo
    {
        /// <summary>
        /// Set to true only when the loaded recipients already contained an organizer; both
        /// insertion paths return before reaching the assignment.
        /// </summary>
        private readonly bool _wasOrganizerAmongRecipients;

        public AppointmentItemRecipientsInfo(Microsoft.Office.Interop.Outlook._AppointmentItem appointmentItem, bool resolveSmtpAddresses = false)
        {
            using (var helper = new COMHelper())
            {
                var recipients = appointmentItem.Recipients;
                helper.Add(recipients);

                LoadRecipients(recipients, resolveSmtpAddresses);
                // Organizer searches the list LoadRecipients just filled, so this check must come
                // after loading.
                if (this.Organizer == null)
                {
                    try
                    {
                        var organizerAE = appointmentItem.GetOrganizer();
                        helper.Add(organizerAE);
                        // Index 0 puts the inserted organizer ahead of all real recipients in
                        // Recipients.
                        InternalRecipients.Insert(0, RecipientInfo.CreateFromOrganizerAddressEntry(organizerAE, resolveSmtpAddresses));
                        return;
                    }
                    catch (System.Exception)
                    {
                        // There are still issues for certain organizers being resolvable, 
                        // and due to this we're stuck with having no organizer. In this case,
                        // we should fall back to current user, but mind that IsOrganizer will
                        // return false for this "organizers".
                        var session = appointmentItem.Session;
                        helper.Add(session);
                        var currentUser = session.CurrentUser;
                        helper.Add(currentUser);
                        var currentUserAE = currentUser.AddressEntry;
                        helper.Add(currentUserAE);
                        InternalRecipients.Insert(0, RecipientInfo.CreateFromOrganizerAddressEntry(currentUserAE, resolveSmtpAddresses));
                        return;
                    }
                }

                _wasOrganizerAmongRecipients = true;
            }
        }

        public bool WasOrganizerAmongRecipients
        {
            get { return _wasOrganizerAmongRecipients; }
        }

        /// <summary>
        /// Returns the first IsOrganizer entry. CreateFromOrganizerAddressEntry sets that flag on
        /// either inserted entry, so after a constructor that returns normally this is non-null.
        /// </summary>
        public RecipientInfo Organizer
        {
            get
            {
                return
                    InternalRecipients.FirstOrDefault(x => x.IsOrganizer);
            }
        }
    }
}
