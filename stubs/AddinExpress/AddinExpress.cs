// Stand-in for the Add-in Express types (AddinExpress.MSO) that caltevia.Common.Outlook calls: not
// the real product (see README). The Raise methods are what the host does when the event happens.
using System;

namespace AddinExpress.MSO
{
    public enum OutlookShutdownBehavior
    {
        Preferred
    }

    public class ADXAddinModule
    {
        public event EventHandler AddinBeginShutdown;

        public int HostMajorVersion { get; set; }
        public OutlookShutdownBehavior OutlookShutdownBehavior { get; set; }

        public void RaiseAddinBeginShutdown()
        {
            AddinBeginShutdown?.Invoke(this, EventArgs.Empty);
        }
    }

    public delegate void ADXInspectorEventHandler(object sender, object inspector, string folderName);

    public class ADXOutlookAppEvents
    {
        public event EventHandler Quit;
        public event ADXInspectorEventHandler InspectorClose;

        public void RaiseQuit()
        {
            Quit?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseInspectorClose(object inspector, string folderName)
        {
            InspectorClose?.Invoke(this, inspector, folderName);
        }
    }

    public interface IRibbonControl
    {
        object Context { get; }
    }

    public enum ADXRibbonControlPropertyType
    {
        propertyPressed
    }

    public class ADXRibbonPropertyChangingEventArgs : EventArgs
    {
        public ADXRibbonPropertyChangingEventArgs(ADXRibbonControlPropertyType propertyType, object context, object value)
        {
            PropertyType = propertyType;
            Context = context;
            Value = value;
        }

        public ADXRibbonControlPropertyType PropertyType { get; }
        public object Context { get; }
        public object Value { get; set; }
    }

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public delegate void ADXRibbonPropertyChanging_EventHandler(object sender, ADXRibbonPropertyChangingEventArgs e);

    public class ADXRibbonButton
    {
        public event ADXRibbonOnAction_EventHandler OnClick;
        public event ADXRibbonPropertyChanging_EventHandler PropertyChanging;

        public bool Pressed { get; set; }

        public void RaiseOnClick(IRibbonControl control, bool pressed)
        {
            Pressed = pressed;
            OnClick?.Invoke(this, control, pressed);
        }

        /// <summary>
        /// Asks the handlers for a property's value, as the ribbon does before it draws.
        /// </summary>
        public object RaisePropertyChanging(ADXRibbonControlPropertyType propertyType, object context, object value)
        {
            var e = new ADXRibbonPropertyChangingEventArgs(propertyType, context, value);
            PropertyChanging?.Invoke(this, e);
            return e.Value;
        }
    }
}
