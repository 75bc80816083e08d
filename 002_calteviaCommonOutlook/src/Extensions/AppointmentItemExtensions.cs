/*
 * Helpers for appointment items. GetOrganizer reads the sent-representing entry ID, turns it into
 * text and looks up the address entry through the item's session. GetRecipientsInfo wraps the item
 * in an AppointmentItemRecipientsInfo. GetNewComReference returns a fresh reference to the same
 * item by going through its property accessor's Parent. The session and accessor objects are
 * registered with a COMHelper; the objects returned are not registered and stay with the caller.
 */
using System;
using caltevia.Common.Core;

namespace caltevia.Common.Outlook.Extensions
{
	using Outlook = Microsoft.Office.Interop.Outlook;

	public static class AppointmentItemExtensions
	{
        public const string PR_SENT_REPRESENTING_ENTRYID = "http://schemas.microsoft.com/mapi/proptag/0x00410102";

	    public static Outlook.AddressEntry GetOrganizer(this Outlook._AppointmentItem appointmentItem)
		{
            using (var helper = new COMHelper())
            {
                if (appointmentItem == null)
                {
                    throw new ArgumentNullException("appointmentItem");
                }

                var session = appointmentItem.Session;
                helper.Add(session);
                var propertyAccessor = appointmentItem.PropertyAccessor;
                helper.Add(propertyAccessor);
                // GetAddressEntryFromID takes the entry ID as text, so the binary property value
                // goes through BinaryToString first; if the property is missing, GetProperty
                // throws and the exception reaches the caller.
                var entryIdText = propertyAccessor.BinaryToString(propertyAccessor.GetProperty(PR_SENT_REPRESENTING_ENTRYID));
                return session.GetAddressEntryFromID(entryIdText);
            }
		}

        public static RecipientsInfo GetRecipientsInfo(this Outlook._AppointmentItem appointmentItem, bool resolveSmtpAddresses = false)
        {
            // resolveSmtpAddresses is passed unchanged to the recipients info constructor.
            return new AppointmentItemRecipientsInfo(appointmentItem, resolveSmtpAddresses);
        }

        /// <summary>
        /// As appointmentItem is a late bound object, one cannot reference it again when it is released.
        /// </summary>
        public static Outlook._AppointmentItem GetNewComReference(this Outlook._AppointmentItem source)
        {
            using (var helper = new COMHelper())
            {
                var propertyAccessor = source.PropertyAccessor;
                helper.Add(propertyAccessor);
                // The cast to the appointment interface throws InvalidCastException if the
                // accessor's Parent is not an appointment.
                return (Outlook._AppointmentItem)propertyAccessor.Parent;
            }
        }



    }
}
