/*
 * Identifies Outlook items and folders by the pair of entry ID and store ID. They can then be
 * kept, compared and hashed without holding COM objects, and reopened later through a session. The
 * non-generic base defines equality over both strings plus the runtime type. The generic layer
 * opens the object through a subclass hook, checks its type and releases any COM object it does
 * not return. The concrete proxies open mail items and folders through an Outlook NameSpace.
 */
using System;
using System.Collections.Generic;

namespace caltevia.Common.Outlook
{
    public abstract class EntryIDItemProxyBase : IEquatable<EntryIDItemProxyBase>
    {
        protected EntryIDItemProxyBase(string entryID, string storeID)
        {
            EntryID = entryID;
            StoreID = storeID;
        }

        public string EntryID { get; private set; }

        /// <summary>
        /// One shared comparer; Equals and GetHashCode both delegate to it, so equal proxies always
        /// get equal hashes.
        /// </summary>
        private static readonly IEqualityComparer<EntryIDItemProxyBase> EntryIDItemProxyComparerInstance = new EntryIDItemProxyEqualityComparer();

        public static IEqualityComparer<EntryIDItemProxyBase> EntryIDItemProxyComparer
        {
            get { return EntryIDItemProxyComparerInstance; }
        }

        public string StoreID { get; private set; }

        public bool Equals(EntryIDItemProxyBase other)
        {
            return EntryIDItemProxyComparerInstance.Equals(this, other);
        }

        public override bool Equals(object obj)
        {
            return obj is EntryIDItemProxyBase && Equals(obj as EntryIDItemProxyBase);
        }

        public override int GetHashCode()
        {
            return EntryIDItemProxyComparerInstance.GetHashCode(this);
        }

        private sealed class EntryIDItemProxyEqualityComparer : EqualityComparer<EntryIDItemProxyBase>
        {
            public override bool Equals(EntryIDItemProxyBase x, EntryIDItemProxyBase y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null) return false;
                if (y == null) return false;
                // Proxies of different runtime types are unequal even with identical IDs, e.g. a
                // MailItemProxy and a FolderProxy built from the same two strings.
                if (x.GetType() != y.GetType()) return false;
                // string.Equals is ordinal and case-sensitive, so IDs that differ only in letter
                // case compare unequal.
                return string.Equals(x.EntryID, y.EntryID) && string.Equals(x.StoreID, y.StoreID);
            }

            public override int GetHashCode(EntryIDItemProxyBase obj)
            {
                // Overflow wraps instead of throwing, and a null ID counts as 0; e.g. EntryID hash
                // 10 and StoreID hash 3 give 10*397 = 3970, then 3970 ^ 3 = 3969.
                unchecked
                {
                    return ((obj.EntryID != null ? obj.EntryID.GetHashCode() : 0) * 397) ^ (obj.StoreID != null ? obj.StoreID.GetHashCode() : 0);
                }
            }
        }
    }

    public abstract class EntryIDItemProxyBase<TItem, TSession> : EntryIDItemProxyBase
    {
        protected EntryIDItemProxyBase(string entryID, string storeID)
            : base(entryID, storeID)
        {
        }

        public TItem GetItem(TSession session)
        {
            var value = GetItemInternal(session);
            try
            {
                // A null result or an object of another type falls through to the release below
                // and yields default(TItem).
                if (value is TItem)
                {
                    return (TItem)value;
                }
            }
            catch
            {
                // If the cast throws, the fetched COM reference is released before rethrowing, so
                // it is not left held.
                bool itemIsComObject = value != null && System.Runtime.InteropServices.Marshal.IsComObject(value);
                if (itemIsComObject) System.Runtime.InteropServices.Marshal.ReleaseComObject(value);
                throw;
            }
            bool isComObject = value != null && System.Runtime.InteropServices.Marshal.IsComObject(value);
            if (isComObject) System.Runtime.InteropServices.Marshal.ReleaseComObject(value);

            // Callers must handle this value, which is null for the Outlook interface types used
            // here.
            return default(TItem);
        }

        protected abstract object GetItemInternal(TSession session);
    }

    /// <summary>
    /// Fixes the session type to the Outlook NameSpace, which provides the GetItemFromID and
    /// GetFolderFromID lookups used below.
    /// </summary>
    public abstract class OLEntryIDItemProxyBase<TItem> : EntryIDItemProxyBase<TItem, Microsoft.Office.Interop.Outlook.NameSpace>
    {
        protected OLEntryIDItemProxyBase(string entryID, string storeID) : base(entryID, storeID)
        {
        }
    }

    public class MailItemProxy : OLEntryIDItemProxyBase<Microsoft.Office.Interop.Outlook.MailItem>
    {
        public MailItemProxy(string entryID, string storeID)
            : base(entryID, storeID)
        {
        }

        public static MailItemProxy Create(Microsoft.Office.Interop.Outlook.MailItem item)
        {
            object parent = null;
            try
            {
                parent = item.Parent;
                var parentFolder = parent as Microsoft.Office.Interop.Outlook.MAPIFolder;
                // An item whose Parent is not a folder gets no proxy, so callers of Create must
                // handle null.
                if (parentFolder == null)
                {
                    return null;
                }

                return new MailItemProxy(item.EntryID, parentFolder.StoreID);
            }
            finally
            {
                // The finally releases the parent on every path, including the null return and
                // exceptions; the item itself remains the caller's.
                if (parent != null && System.Runtime.InteropServices.Marshal.IsComObject(parent))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(parent);
                }
            }
        }

        protected override object GetItemInternal(Microsoft.Office.Interop.Outlook.NameSpace session)
        {
            // Both IDs are passed, so the lookup is directed at the store the item was recorded
            // in.
            return session.GetItemFromID(this.EntryID, this.StoreID);
        }
    }

    public class FolderProxy : OLEntryIDItemProxyBase<Microsoft.Office.Interop.Outlook.MAPIFolder>
    {
        public FolderProxy(string entryID, string storeID)
            : base(entryID, storeID)
        {
        }

        public FolderProxy(Microsoft.Office.Interop.Outlook.MAPIFolder folder)
            : base(folder.EntryID, folder.StoreID)
        {
        }

        public static FolderProxy Create(Microsoft.Office.Interop.Outlook.MAPIFolder folder)
        {
            return new FolderProxy(folder);
        }

        protected override object GetItemInternal(Microsoft.Office.Interop.Outlook.NameSpace session)
        {
            return session.GetFolderFromID(this.EntryID, this.StoreID);
        }
    }
}
