// Stand-in for the Outlook interop types (Microsoft.Office.Interop.Outlook) that
// caltevia.Common.Outlook calls: a small working host model, not the real assembly (see README).
// Objects keep their values in memory; a NameSpace finds what was added to it by entry id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0,
        olOutlookContactAddressEntry = 10
    }

    public enum OlUserPropertyType
    {
        olText = 1
    }

    /// <summary>
    /// Keeps MAPI property values by schema name. PT_LONG values (names ending 0003) are kept as
    /// Int32 and binary values (ending 0102) must be byte arrays, as Outlook hands them.
    /// </summary>
    public class PropertyAccessor
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public PropertyAccessor(object parent)
        {
            Parent = parent;
        }

        public object Parent { get; }

        public object GetProperty(string schemaName)
        {
            object value;
            if (!_values.TryGetValue(schemaName, out value))
            {
                throw NotFound(schemaName);
            }
            return value;
        }

        public void SetProperty(string schemaName, object value)
        {
            if (schemaName.EndsWith("0003"))
            {
                value = unchecked((int)Convert.ToInt64(value));
            }
            else if (schemaName.EndsWith("0102") && !(value is byte[]))
            {
                throw new COMException("A binary property takes a byte array.", unchecked((int)0x80070057));
            }
            _values[schemaName] = value;
        }

        public void DeleteProperty(string schemaName)
        {
            if (!_values.Remove(schemaName))
            {
                throw NotFound(schemaName);
            }
        }

        public string BinaryToString(object value)
        {
            return BitConverter.ToString((byte[])value).Replace("-", "");
        }

        private static COMException NotFound(string schemaName)
        {
            return new COMException("The property \"" + schemaName + "\" is unknown or cannot be found.", unchecked((int)0x8004010F));
        }
    }

    public class AddressEntry
    {
        public AddressEntry()
        {
            PropertyAccessor = new PropertyAccessor(this);
        }

        public string ID { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Type { get; set; }
        public OlAddressEntryUserType AddressEntryUserType { get; set; }
        public NameSpace Session { get; set; }
        public PropertyAccessor PropertyAccessor { get; }
    }

    /// <summary>
    /// A recipient made from a name, an address or a legacy Exchange DN looks that up in its session.
    /// </summary>
    public class Recipient
    {
        private readonly string _name;
        private AddressEntry _addressEntry;

        public Recipient(NameSpace session, string name)
        {
            Session = session;
            _name = name;
            PropertyAccessor = new PropertyAccessor(this);
        }

        public Recipient(NameSpace session, AddressEntry addressEntry)
            : this(session, addressEntry.Name)
        {
            _addressEntry = addressEntry;
        }

        public NameSpace Session { get; }
        public string Name => AddressEntry?.Name ?? _name;
        public string Address => AddressEntry?.Address;
        public bool Resolved { get; private set; }
        public PropertyAccessor PropertyAccessor { get; }
        public AddressEntry AddressEntry => _addressEntry ?? Session?.FindAddressEntry(_name);

        public bool Resolve()
        {
            _addressEntry = AddressEntry;
            return Resolved = _addressEntry != null;
        }
    }

    public class Recipients
    {
        private readonly List<Recipient> _recipients = new List<Recipient>();
        private readonly OutlookItem _owner;

        public Recipients(OutlookItem owner)
        {
            _owner = owner;
        }

        public int Count => _recipients.Count;

        /// <summary>
        /// One-based, as in Outlook.
        /// </summary>
        public Recipient this[int index] => _recipients[index - 1];

        public Recipient Add(string name)
        {
            var recipient = new Recipient(_owner.Session, name);
            _recipients.Add(recipient);
            return recipient;
        }
    }

    public class UserProperty
    {
        private readonly UserProperties _owner;

        public UserProperty(UserProperties owner, string name, OlUserPropertyType type)
        {
            _owner = owner;
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public OlUserPropertyType Type { get; }
        public object Value { get; set; }

        public void Delete()
        {
            _owner.Remove(this);
        }
    }

    public class UserProperties
    {
        private readonly List<UserProperty> _properties = new List<UserProperty>();

        public UserProperty Find(string name, object custom)
        {
            // The custom argument is ignored and only properties made with Add are found. Outlook
            // uses that argument to decide whether to search custom or built-in properties.
            return _properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// addToFolderFields and displayFormat are ignored here. In Outlook, addToFolderFields also
        /// adds the property to the folder's fields.
        /// </summary>
        public UserProperty Add(string name, OlUserPropertyType type, object addToFolderFields, object displayFormat)
        {
            var property = new UserProperty(this, name, type);
            _properties.Add(property);
            return property;
        }

        internal void Remove(UserProperty property)
        {
            _properties.Remove(property);
        }
    }

    /// <summary>
    /// Stand-in: what folders and items share. An item's Parent is its folder.
    /// </summary>
    public abstract class OutlookItem
    {
        protected OutlookItem()
        {
            PropertyAccessor = new PropertyAccessor(this);
        }

        public NameSpace Session { get; set; }
        public object Parent { get; set; }
        public string EntryID { get; set; }
        public PropertyAccessor PropertyAccessor { get; }
        public UserProperties UserProperties { get; } = new UserProperties();
    }

    public class MAPIFolder : OutlookItem
    {
        public string StoreID { get; set; }
    }

    public class _MailItem : OutlookItem
    {
    }

    public class MailItem : _MailItem
    {
    }

    public class _ContactItem : OutlookItem
    {
    }

    public class _AppointmentItem : OutlookItem
    {
        public _AppointmentItem()
        {
            Recipients = new Recipients(this);
        }

        public Recipients Recipients { get; }
    }

    public class NameSpace
    {
        private readonly List<object> _objects = new List<object>();

        public Recipient CurrentUser { get; set; }

        /// <summary>
        /// Stand-in: makes an address entry, folder or item known to this session.
        /// </summary>
        public T Add<T>(T outlookObject)
        {
            var addressEntry = outlookObject as AddressEntry;
            if (addressEntry != null) addressEntry.Session = this;
            var item = outlookObject as OutlookItem;
            if (item != null) item.Session = this;
            _objects.Add(outlookObject);
            return outlookObject;
        }

        public AddressEntry GetAddressEntryFromID(string id)
        {
            return _objects.OfType<AddressEntry>().FirstOrDefault(e => SameId(e.ID, id)) ?? throw NotFound(id);
        }

        public Recipient GetRecipientFromID(string entryID)
        {
            return new Recipient(this, GetAddressEntryFromID(entryID));
        }

        public object GetItemFromID(string entryIDItem, object entryIDStore)
        {
            return _objects.OfType<OutlookItem>().FirstOrDefault(i => !(i is MAPIFolder) && SameId(i.EntryID, entryIDItem)
                       && (entryIDStore == null || SameId((i.Parent as MAPIFolder)?.StoreID, (string)entryIDStore)))
                   ?? throw NotFound(entryIDItem);
        }

        public MAPIFolder GetFolderFromID(string entryIDFolder, object entryIDStore)
        {
            return _objects.OfType<MAPIFolder>().FirstOrDefault(f => SameId(f.EntryID, entryIDFolder)
                       && (entryIDStore == null || SameId(f.StoreID, (string)entryIDStore)))
                   ?? throw NotFound(entryIDFolder);
        }

        public Recipient CreateRecipient(string recipientName)
        {
            return new Recipient(this, recipientName);
        }

        internal AddressEntry FindAddressEntry(string name)
        {
            return _objects.OfType<AddressEntry>().FirstOrDefault(e =>
                string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(e.Address, name, StringComparison.OrdinalIgnoreCase));
        }

        private static bool SameId(string x, string y)
        {
            return string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
        }

        private static COMException NotFound(string id)
        {
            return new COMException("The operation failed. An object could not be found: " + id, unchecked((int)0x8004010F));
        }
    }

    public class _Inspector
    {
        public object CurrentItem { get; set; }
        public Application Application { get; set; }
    }

    public class Inspector : _Inspector
    {
        public void Activate()
        {
            Application.ActiveInspectorWindow = this;
        }
    }

    public class _Explorer
    {
    }

    public class _Application
    {
        public string Version { get; set; }
        public Microsoft.Office.Core.LanguageSettings LanguageSettings { get; set; }
        internal Inspector ActiveInspectorWindow { get; set; }

        public Inspector ActiveInspector()
        {
            return ActiveInspectorWindow;
        }
    }

    public class Application : _Application
    {
    }
}
