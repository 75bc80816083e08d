// Uses the library as an add-in would, on the Outlook stand-in (stubs/Outlook): reads the recipients
// of a meeting, then sorts file names in natural order.
using System;
using System.Collections.Generic;
using caltevia.Common.Core.Helper;
using caltevia.Common.Outlook;
using caltevia.Common.Outlook.Extensions;
using Microsoft.Office.Interop.Outlook;

class Program
{
    /// <summary>
    /// The last four hex digits of each schema name are the MAPI property type: 0003 is a 32-bit
    /// integer and 001F a Unicode string. The stub PropertyAccessor stores 0003 values as Int32.
    /// </summary>
    const string RecipientFlags = "http://schemas.microsoft.com/mapi/proptag/0x5FFD0003";
    const string RecipientType = "http://schemas.microsoft.com/mapi/proptag/0x0C150003";
    const string PrimarySmtpAddress = "http://schemas.microsoft.com/mapi/proptag/0x39FE001F";

    static void Main()
    {
        var session = new NameSpace();
        // The first entry is of type EX and its Address is not an SMTP address. Its SMTP address
        // is set separately on the entry's PropertyAccessor on the next line.
        var olga = session.Add(new AddressEntry { Name = "Olga Organizer", Address = "/o=Org/cn=Recipients/cn=olga", Type = "EX" });
        olga.PropertyAccessor.SetProperty(PrimarySmtpAddress, "olga@example.com");
        session.Add(new AddressEntry { Name = "Paul", Address = "paul@example.com", Type = "SMTP" });
        session.Add(new AddressEntry { Name = "Rita", Address = "rita@example.com", Type = "SMTP" });

        var meeting = session.Add(new _AppointmentItem());
        // Each tuple holds a name, the recipient flags and the recipient type. The third recipient
        // has type 2, where the other two have 1.
        foreach (var (name, flags, type) in new[] { ("Olga Organizer", 0x103, 1), ("Paul", 0x101, 1), ("Rita", 0x121, 2) })
        {
            var recipient = meeting.Recipients.Add(name);
            // Resolve looks the name up among the entries added to the session, ignoring case.
            // Every name here matches one of them.
            recipient.Resolve();
            recipient.PropertyAccessor.SetProperty(RecipientFlags, flags);
            recipient.PropertyAccessor.SetProperty(RecipientType, type);
        }

        // Recipients is one-based, so the loop runs from 1 to Count inclusive.
        for (int i = 1; i <= meeting.Recipients.Count; i++)
        {
            var recipient = meeting.Recipients[i];
            Console.WriteLine("{0}: {1}, {2}, {3}", recipient.Name, recipient.GetSmtpAddress(), recipient.GetRecipientType(), recipient.GetRecipientFlags());
        }

        // The cast throws InvalidCastException if GetRecipientsInfo returns an info of another
        // type.
        var info = (AppointmentItemRecipientsInfo)meeting.GetRecipientsInfo(true);
        Console.WriteLine("Organizer: {0}", info.Organizer.SmtpAddress);
        foreach (var remote in info.ActualRemoteRecipients)
        {
            Console.WriteLine("Actual remote recipient: {0}", remote.SmtpAddress);
        }

        var files = new List<string> { "report10.txt", "Report2.txt", "report1.txt" };
        // The natural sort gives report1, Report2, report10. An ordinal sort would put Report2
        // first, because uppercase R sorts before lowercase r.
        files.Sort(new NaturalStringComparer());
        Console.WriteLine("Natural order: {0}", string.Join(", ", files));
    }
}
