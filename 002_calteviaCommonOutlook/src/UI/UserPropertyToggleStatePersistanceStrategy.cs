/*
 * Stores a toggle state as a text user property on an Outlook item under the name given to the
 * constructor, "1" for pressed and "0" for not. Each call reaches the item's UserProperties
 * collection by late-bound reflection and looks the property up by name with Find. COM objects
 * obtained along the way are registered with a COMHelper scoped to the call. Writing creates the
 * property when it is missing and reports any failure as ArgumentException, while reading and
 * removing swallow failures.
 */
using System;
using System.Reflection;
using Microsoft.Office.Interop.Outlook;
using OlUserPropertyType = Microsoft.Office.Interop.Outlook.OlUserPropertyType;
using caltevia.Common.Core;

namespace caltevia.Common.Outlook.UI
{
	public class UserPropertyToggleStatePersistanceStrategy : IToggleStatePersistanceStrategy
	{
		private readonly string _propertyName;

        public UserPropertyToggleStatePersistanceStrategy(string propertyName)
		{
			_propertyName = propertyName;
		}

		public void PersistToggleState(object item, bool state)
		{
            using (var helper = new COMHelper())
            {
                try
                {
                    var itemProperties =
                        (UserProperties)item.GetType().InvokeMember("UserProperties",
                                                                    BindingFlags.GetProperty, null, item,
                                                                    new object[] {});

                    helper.Add(itemProperties);
                    var adxImageProperty = itemProperties.Find(_propertyName, Type.Missing);
                    helper.Add(adxImageProperty);
                    // Find returns null for a missing property, so the first write creates it as
                    // an olText property.
                    if (adxImageProperty == null)
                    {
                        adxImageProperty = itemProperties.Add(_propertyName, OlUserPropertyType.olText, Type.Missing,
                                                              Type.Missing);
                        helper.Add(adxImageProperty);
                    }
                    // The value is stored as text, so the property holds "1" or "0" rather than a
                    // boolean.
                    adxImageProperty.Value = state ? "1" : "0";
                }
                catch (System.Exception e)
                {
                    // The original failure is kept as the inner exception.
                    throw new ArgumentException("This object cannot be used to persist toggle state using user properties.", e);
                }	
            }			
		}


        public bool GetPersistedToggleState(object item, bool defaultValue)
        {
            using (var helper = new COMHelper())
            {
                try
                {
                    var itemProperties =
                        (UserProperties)item.GetType().InvokeMember("UserProperties",
                                                                    BindingFlags.GetProperty, null, item,
                                                                    new object[] { });

                    helper.Add(itemProperties);
                    var adxImageProperty = itemProperties.Find(_propertyName, Type.Missing);
                    helper.Add(adxImageProperty);
                    if (adxImageProperty != null)
                    {
                        // Only the exact text "1" reads as pressed; any other value, e.g. "0",
                        // "true" or "", reads as false.
                        return adxImageProperty.Value.ToString() == "1";
                    }
                }
                catch (System.Exception)
                {
                    // ignored
                }

                // Reached when the property is missing or any step threw, e.g. for an item with no
                // UserProperties member.
                return defaultValue;
            }
        }

		public void RemoveToggleState(object item)
		{
			using (var helper = new COMHelper())
			{
				try
				{
				    var itemProperties =
				        (UserProperties) item.GetType().InvokeMember("UserProperties",
				                                                     BindingFlags.GetProperty, null, item,
				                                                     new object[] {});
                    helper.Add(itemProperties);
				    var adxImageProperty = itemProperties.Find(_propertyName, Type.Missing);
                    helper.Add(adxImageProperty);
				    if (adxImageProperty != null)
				    {
				        // A missing property needs no action, and failures are ignored, so
				        // removing state never throws from inside this block.
				        adxImageProperty.Delete();
				    }
				}
				catch (System.Exception)
				{
				    // ignored
				}
			}
		}
    }
}
