/*
 * Holds RecipientInfo snapshots for an Outlook Recipients collection, built by LoadRecipients.
 * Subclasses reach the underlying list through InternalRecipients and may reorder or extend it.
 * Outside code sees it only through read-only views.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using caltevia.Common.Core;
using caltevia.Common.Outlook.AddressEntries;

namespace caltevia.Common.Outlook
{
    public class RecipientsInfo
    {
        private readonly List<RecipientInfo> _recipients;

        protected RecipientsInfo()
        {
            _recipients = new List<RecipientInfo>();
        }

        public RecipientsInfo(Microsoft.Office.Interop.Outlook.Recipients recipients, bool resolveSmtpAddresses = false)
            : this()
        {
            LoadRecipients(recipients, resolveSmtpAddresses);
        }

        public ReadOnlyCollection<RecipientInfo> Recipients
        {
            // A read-only wrapper over the live list, so later reloads or subclass inserts show
            // through an already-returned collection.
            get { return InternalRecipients.AsReadOnly(); }
        }

        public ReadOnlyCollection<RecipientInfo> ActualRemoteRecipients
        {
            get 
            {
                // Builds a copy at call time that leaves out the organizer and any recipient
                // removed from the current exception of a recurring meeting.
                return InternalRecipients.Where(x => !x.IsOrganizer && !x.IsDeletedOnCurrentException).ToList().AsReadOnly(); 
            }
        }

        protected List<RecipientInfo> InternalRecipients
        {
            get { return _recipients; }
        }

        protected void LoadRecipients(Microsoft.Office.Interop.Outlook.Recipients recipients, bool resolveSmtpAddresses)
        {
            // Clearing first makes a second call replace the list rather than append to it.
            InternalRecipients.Clear();
            // Outlook collections are 1-based, so i runs from 1 to Count inclusive; an empty
            // collection adds nothing.
            for (int i = 1; i <= recipients.Count; ++i)
            {
                using (var helper = new COMHelper())
                {
                    var recipient = recipients[i];
                    helper.Add(recipient);
                    InternalRecipients.Add(new RecipientInfo(recipient, resolveSmtpAddresses));
                }
            }
        }
    }
}
