using System;
using System.Linq;
using caltevia.Common.Outlook.Internal;

namespace caltevia.Common.Outlook
{
    #region Structs, Enums, Classes, Delegates, Interfaces

    #region Public

    /// <summary>
    /// Describes types of address entries supported by Outlook.
    /// </summary>
    public enum AddressEntryType
    {
        ///<summary>
        ///The address entry is not supported by caltevia.Common.Outlook.
        ///</summary>
        Other,
        ///<summary>
        ///The address entry is a smtp address.
        ///</summary>
        Smtp,
        ///<summary>
        ///The address entry is an exchange address.
        ///</summary>
        Exchange,
        ///<summary>
        ///The address entry is an x400 address.
        ///</summary>
        X400,
        ///<summary>
        ///The address entry is an x500 address.
        ///</summary>
        X500
    }

    ///<summary>
    ///Describes the type of a recipient.
    ///</summary>
    public enum RecipientType
    {
        ///<summary>
        ///The recipient type is unknown.
        ///</summary>
        Unknown = 0,
        ///<summary>
        ///The recipient is a primary recipient.
        ///</summary>
        To = 1,
        ///<summary>
        ///The recipient is a cc recipient.
        ///</summary>
        Cc = 2,
        ///<summary>
        ///The recipient is a bcc recipient.
        ///</summary>
        Bcc = 3,
        ///<summary>
        ///The recipient is a resource received by a resource folder when an
        ///inbound meeting request arrives in a resource mailbox.
        ///</summary>
        P1 = 4
    }

    ///<summary>
    ///Specifies the type of recipient and its corresponding response status.
    ///</summary>
    [Flags]
    public enum RecipientFlags
    {
        ///<summary>
        ///The recipient has no relation to the item.
        ///</summary>
        None = 0,
        ///<summary>
        ///The recipient can send.
        ///</summary>
        Sendable = 1,
        ///<summary>
        ///The recipient is the organizer of the event.
        ///</summary>
        Organizer = 2,
        ///<summary>
        ///The recipient is an event attendee. The response status is meaningful. If the response status is not meaningful, the recipient is not an event attendee.
        ///</summary>
        ExceptionalResponse = 4,
        ///<summary>
        ///The recipient is an attendee and the attendee was deleted from the series during an entry action.
        ///</summary>
        ExceptionalDeleted = 8,
        ///<summary>
        ///The recipient is an original attendee of the event.
        ///</summary>
        OriginalAttendee = 16
    }

    #endregion

    #endregion
}
