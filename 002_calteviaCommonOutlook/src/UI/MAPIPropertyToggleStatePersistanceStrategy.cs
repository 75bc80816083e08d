/*
 * Stores a toggle state as a boolean MAPI property on an Outlook item, described by the
 * PropertyDescription.Bool given to the constructor. Each call fetches the item's PropertyAccessor
 * by late-bound reflection, so items passed as plain object of any type exposing that property
 * work. The accessor is wrapped in an OutlookMAPIPropertyAccessor that is disposed at the end of
 * the call.
 */
using System;
using System.Reflection;
using caltevia.Common.MAPI;
using caltevia.Common.Outlook.MAPI;
using Microsoft.Office.Interop.Outlook;

namespace caltevia.Common.Outlook.UI
{
    public class MAPIPropertyToggleStatePersistanceStrategy : IToggleStatePersistanceStrategy
    {
        private readonly PropertyDescription.Bool _propertyDescription;

        public MAPIPropertyToggleStatePersistanceStrategy(PropertyDescription.Bool propertyDescription)
        {
            _propertyDescription = propertyDescription;
        }

        public void PersistToggleState(object item, bool state)
        {
            // Reflection failures here, e.g. an item without a PropertyAccessor member, propagate
            // to the caller, as they do in RemoveToggleState.
            var propertyAccessorComObject = (PropertyAccessor)item.GetType().InvokeMember("PropertyAccessor",
                BindingFlags.GetProperty, null, item, new object[] { });
            using (var propertyAccessor = new OutlookMAPIPropertyAccessor(propertyAccessorComObject, true))
            {
                _propertyDescription.SetValue(propertyAccessor, state);
            }
        }

        public bool GetPersistedToggleState(object item, bool defaultValue)
        {
            // Unlike persist and remove, any failure while reading yields defaultValue.
            try
            {
                var propertyAccessorComObject = (PropertyAccessor)item.GetType().InvokeMember("PropertyAccessor",
                    BindingFlags.GetProperty, null, item, new object[] { });
                using (var propertyAccessor = new OutlookMAPIPropertyAccessor(propertyAccessorComObject, true))
                {
                    return _propertyDescription.GetValue(propertyAccessor);
                }
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        public void RemoveToggleState(object item)
        {
            var propertyAccessorComObject = (PropertyAccessor)item.GetType().InvokeMember("PropertyAccessor",
                BindingFlags.GetProperty, null, item, new object[] { });
            using (var propertyAccessor = new OutlookMAPIPropertyAccessor(propertyAccessorComObject, true))
            {
                // Whether the delete succeeded is not reported to the caller.
                _propertyDescription.TryDelete(propertyAccessor);
            }
        }
    }
}
