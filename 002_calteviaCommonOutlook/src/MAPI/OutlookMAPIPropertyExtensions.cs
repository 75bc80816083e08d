/*
 * Extension methods that give mail, appointment and contact items typed property access through
 * PropertyDescription<T>. Each call reads the item's PropertyAccessor and wraps it in an
 * OutlookMAPIPropertyAccessor with the default release-on-dispose. The description then performs
 * the get, try-get, set or delete, and the accessor is released when the using block ends. Nothing
 * is cached, so every call fetches a new accessor from the item. The twelve methods differ only in
 * the item interface they extend and the operation they forward.
 */
using caltevia.Common.Core.Logging;
using caltevia.Common.MAPI;

namespace caltevia.Common.Outlook.MAPI
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    public static class OutlookMAPIPropertyExtensions
    {
        public static T GetValue<T>(this Outlook._MailItem mailItem,
                                    PropertyDescription<T> propertyDescription)
        {

            // The using statement disposes the wrapper even when GetValue throws, so the accessor
            // fetched here is released on every exit from this call.
            using (var accessor = new OutlookMAPIPropertyAccessor(mailItem.PropertyAccessor))
            {
                return propertyDescription.GetValue(accessor);
            }
        }

        public static T GetValue<T>(this Outlook._AppointmentItem appointmentItem,
                                    PropertyDescription<T> propertyDescription)
        {

            using (var accessor = new OutlookMAPIPropertyAccessor(appointmentItem.PropertyAccessor))
            {
                return propertyDescription.GetValue(accessor);
            }
        }

        public static T GetValue<T>(this Outlook._ContactItem contactItem,
                                    PropertyDescription<T> propertyDescription)
        {

            using (var accessor = new OutlookMAPIPropertyAccessor(contactItem.PropertyAccessor))
            {
                return propertyDescription.GetValue(accessor);
            }
        }

        /// <summary>
        /// Whether a failed read throws or returns false is decided by
        /// PropertyDescription&lt;T&gt;.TryGetValue; this wrapper only supplies the accessor and
        /// returns its result.
        /// </summary>
        public static bool TryGetValue<T>(this Outlook._MailItem mailItem,
                                          PropertyDescription<T> propertyDescription,
                                          out T value)
        {

            using (var accessor = new OutlookMAPIPropertyAccessor(mailItem.PropertyAccessor))
            {
                return propertyDescription.TryGetValue(accessor, out value);
            }
        }

        public static bool TryGetValue<T>(this Outlook._AppointmentItem appointmentItem,
                                          PropertyDescription<T> propertyDescription,
                                          out T value)
        {

            using (var accessor = new OutlookMAPIPropertyAccessor(appointmentItem.PropertyAccessor))
            {
                return propertyDescription.TryGetValue(accessor, out value);
            }
        }

        public static bool TryGetValue<T>(this Outlook._ContactItem contactItem,
                                          PropertyDescription<T> propertyDescription,
                                          out T value)
        {

            using (var accessor = new OutlookMAPIPropertyAccessor(contactItem.PropertyAccessor))
            {
                return propertyDescription.TryGetValue(accessor, out value);
            }
        }

        public static void SetValue<T>(this Outlook._MailItem mailItem,
                                       PropertyDescription<T> propertyDescription,
                                       T value)
        {

            // The write reaches SetProperty on the item's accessor; any exception from it passes
            // to the caller after the accessor has been released.
            using (var accessor = new OutlookMAPIPropertyAccessor(mailItem.PropertyAccessor))
            {
                propertyDescription.SetValue(accessor, value);
            }
        }

        public static void SetValue<T>(this Outlook._AppointmentItem appointmentItem,
                                       PropertyDescription<T> propertyDescription,
                                       T value)
        {

            using (var accessor = new OutlookMAPIPropertyAccessor(appointmentItem.PropertyAccessor))
            {
                propertyDescription.SetValue(accessor, value);
            }
        }

        public static void SetValue<T>(this Outlook._ContactItem contactItem,
                                       PropertyDescription<T> propertyDescription,
                                       T value)
        {

            using (var accessor = new OutlookMAPIPropertyAccessor(contactItem.PropertyAccessor))
            {
                propertyDescription.SetValue(accessor, value);
            }
        }

        public static bool TryDeleteValue<T>(this Outlook._MailItem mailItem,
                                             PropertyDescription<T> propertyDescription)
        {

            // The wrapper passed to TryDelete has a TryDeleteProperty method that reports a failed
            // deletion as false instead of throwing.
            using (var accessor = new OutlookMAPIPropertyAccessor(mailItem.PropertyAccessor))
            {
                return propertyDescription.TryDelete(accessor);
            }
        }

        public static bool TryDeleteValue<T>(this Outlook._AppointmentItem appointmentItem,
                                             PropertyDescription<T> propertyDescription)
        {

            using (var accessor = new OutlookMAPIPropertyAccessor(appointmentItem.PropertyAccessor))
            {
                return propertyDescription.TryDelete(accessor);
            }
        }

        public static bool TryDeleteValue<T>(this Outlook._ContactItem contactItem,
                                             PropertyDescription<T> propertyDescription)
        {

            using (var accessor = new OutlookMAPIPropertyAccessor(contactItem.PropertyAccessor))
            {
                return propertyDescription.TryDelete(accessor);
            }
        }
    }
}
