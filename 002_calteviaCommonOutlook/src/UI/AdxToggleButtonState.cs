/*
 * Keeps a ribbon toggle button's pressed state separately for each Inspector window, keyed by
 * window handle. When the ribbon asks for the pressed value, the answer comes from that cache,
 * else from the item through an optional persistence strategy, else InitialState. A click updates
 * the cache, cascades to companion buttons when the button becomes pressed, raises Pressed or
 * Unpressed on a change and writes the state back to the item. If application events are supplied,
 * closing an inspector drops its cache entry.
 */
using System;
using System.Collections.Generic;
using AddinExpress.MSO;
using caltevia.Common.Core;
using caltevia.Common.Outlook.Extensions;

namespace caltevia.Common.Outlook.UI
{
    public class AdxToggleButtonState
    {
        /// <summary>
        /// A missing key means the window has not been queried or clicked yet, and readers fall
        /// back to the item's persisted state or InitialState.
        /// </summary>
        private readonly Dictionary<IntPtr, bool> _state;
        private readonly ADXRibbonButton _button;
        private bool _initialState;
        private readonly IToggleStatePersistanceStrategy _persistanceStrategy;
        private readonly ADXOutlookAppEvents _applicationEvents;

        /// <summary>
        /// Companion lists are used only when this button turns from unpressed to pressed.
        /// </summary>
        private readonly List<AdxToggleButtonState> _mutuallyExclusiveButtons;
        private readonly List<AdxToggleButtonState> _requiredButtons;

        public event EventHandler Pressed;
        public event EventHandler Unpressed;

        public AdxToggleButtonState(ADXRibbonButton button, bool initialState, IToggleStatePersistanceStrategy persistanceStrategy = null, ADXOutlookAppEvents applicationEvents = null)
        {
            _state = new Dictionary<IntPtr, bool>();
            _button = button;
            InitialState = initialState;
            _button.OnClick += OnButtonClick;
            _button.PropertyChanging += OnButtonPropertyChanging;
            _persistanceStrategy = persistanceStrategy;
            _mutuallyExclusiveButtons = new List<AdxToggleButtonState>();
            _requiredButtons = new List<AdxToggleButtonState>();

            if (applicationEvents != null)
            {
                _applicationEvents = applicationEvents;
                // Without applicationEvents, cache entries stay until ForgetInspector is called
                // explicitly.
                _applicationEvents.InspectorClose += OnInspectorClose;
            }
        }

        private void OnInspectorClose(object sender, object inspector, string foldername)
        {
            var castedInspector = inspector as Microsoft.Office.Interop.Outlook.Inspector;
            if (castedInspector != null)
            {
                ForgetInspector(castedInspector);
            }
        }

        public bool InitialState
        {
            get { return _initialState; }
            set { _initialState = value; }
        }

        public void AddMutuallyExclusiveCompanionButton(AdxToggleButtonState button)
        {
            _mutuallyExclusiveButtons.Add(button);
        }

        public void AddRequiredCompanionButton(AdxToggleButtonState button)
        {
            _requiredButtons.Add(button);
        }

        public bool GetStateFromInspector(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            bool state;
            IntPtr handle = inspector.GetWindowHandle();
            if (_state.TryGetValue(handle, out state))
            {
                return state;
            }
            // Unlike the ribbon query path, this fallback returns InitialState without reading the
            // item's persisted state.
            return InitialState;
        }

        public void ForgetInspector(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            IntPtr handle = inspector.GetWindowHandle();

            // Removing a handle that was never cached does nothing.
            _state.Remove(handle);
        }

        private bool TryGetStateFromInspectorItem(Microsoft.Office.Interop.Outlook.Inspector inspector, out bool state)
		{
            // state starts as InitialState, so that is what every false return yields, including
            // when GetStateFromItem throws for lack of a strategy and the catch swallows it.
            state = InitialState;
			try
			{
				using (var helper = new COMHelper())
				{
					var item = inspector.CurrentItem;
					helper.Add(item);
					if (item != null)
					{
						state = GetStateFromItem(item);
						return true; 
					}
				}
			}
			catch (Exception)
			{
				// ignore
			}

			return false;
		}

        public bool GetStateFromItem(object item)
        {
            if (_persistanceStrategy == null)
            {
                throw new InvalidOperationException("No persistance strategy is set. To retrieve the toggle state directly from an item, specify an IToggleStatePersistanceStrategy, e.g. UserPropertyToggleStatePersistanceStrategy.");
            }

            return _persistanceStrategy.GetPersistedToggleState(item, InitialState);
        }

		public void RemoveStateFromItem(object item)
		{
			if (_persistanceStrategy == null)
			{
				throw new InvalidOperationException("No persistance strategy is set. To retrieve the toggle state directly from an item, specify an IToggleStatePersistanceStrategy, e.g. UserPropertyToggleStatePersistanceStrategy.");
			}

			_persistanceStrategy.RemoveToggleState(item);
		}
        
        public void SetStateOnInspector(Microsoft.Office.Interop.Outlook.Inspector inspector, bool state, bool suppressDependentUpdates = false)
        {
            // The visible button is set only for the active inspector; for other windows only the
            // cache changes, and OnButtonPropertyChanging serves that value when the ribbon next
            // asks.
            if (IsActiveInspector(inspector))
            {
                _button.Pressed = state;
            }
            SetStateForInspector(inspector, state, suppressDependentUpdates);
        }

        private void OnButtonPropertyChanging(object sender, ADXRibbonPropertyChangingEventArgs e)
        {
            // Only queries for the pressed property are answered; other ribbon properties keep
            // their values.
            if(e.PropertyType != ADXRibbonControlPropertyType.propertyPressed)
            {
                return;
            }

            using (new COMHelper())
            {
                var inspector = e.Context as Microsoft.Office.Interop.Outlook.Inspector;            
                if(inspector != null)
                {
                    bool state;
                    var handle = inspector.GetWindowHandle();
                    // A window without a handle still gets its state from the item, but nothing is
                    // cached for it.
                    if (handle != IntPtr.Zero)
                    {
                        if (!_state.TryGetValue(handle, out state))
                        {
                            TryGetStateFromInspectorItem(inspector, out state);
                            // The first query for a window caches the item-derived value, so later
                            // queries do not read the item again.
                            _state.Add(handle, state);
                        }
                    }
                    else
                    {
                        TryGetStateFromInspectorItem(inspector, out state);
                    }
                    e.Value = state;
                    // Each query writes the resolved value back to the item, even when it was only
                    // read.
                    TryPersistState(inspector, state);
                }
            }
        }

        private void OnButtonClick(object sender, IRibbonControl control, bool pressed)
        {
            using (var helper = new COMHelper())
            {
                var inspector = control.Context as Microsoft.Office.Interop.Outlook.Inspector;
                helper.Add(inspector);
                // Clicks whose context is not an inspector are ignored.
                if (inspector == null) return;
                SetStateForInspector(inspector, pressed, false);
            }
        }

        private bool IsActiveInspector(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            using (var helper = new COMHelper())
            {
                if (inspector == null)
                {
                    return false;
                }

                var application = inspector.Application;
                helper.Add(application);
                var activeInspector = application.ActiveInspector();
                helper.Add(activeInspector);
                // Windows are compared by handle rather than by COM reference identity.
                return activeInspector != null && inspector.GetWindowHandle() == activeInspector.GetWindowHandle();                
            }
        }

        private void SetStateForInspector(Microsoft.Office.Interop.Outlook.Inspector inspector, bool pressed, bool suppressDependentUpdates)
        {
            IntPtr handle = inspector.GetWindowHandle();
            // A window without a handle cannot be keyed, so nothing is cached, raised or persisted
            // for it.
            if (handle == IntPtr.Zero)
            {
                return;
            }

            // A window seen for the first time is treated as having been in InitialState.
            bool previousState = _initialState;

            if (_state.ContainsKey(handle))
            {
                previousState = _state[handle];
                _state[handle] = pressed;
            }
            else
            {
                _state.Add(handle, pressed);
            }

            // Companions are updated with suppressDependentUpdates set, so they do not cascade
            // further. E.g. if A excludes B and requires C, pressing A unpresses B and presses C
            // on the same inspector; B and C raise their own events but leave their own companions
            // alone.
            if (pressed && !previousState && !suppressDependentUpdates)
            {
                // when a mutually exclusive button is pressed, any other mutually exclusive button gets unpressed
                _mutuallyExclusiveButtons.ForEach(x => x.SetStateOnInspector(inspector, false, true));
                
                // When this button is pressed, the required buttons get pressed as well
                _requiredButtons.ForEach(x => x.SetStateOnInspector(inspector, true, true));
            }

            // Events fire only on a change, so a click that keeps the same state raises nothing.
            if (pressed && !previousState)
            {
                RaisePressed();
            }
            else if (!pressed & previousState)
            {
                RaiseUnpressed();
            }

            // The state is persisted even when it did not change.
            TryPersistState(inspector, pressed);
        }

        private bool TryPersistState(Microsoft.Office.Interop.Outlook.Inspector inspector, bool state)
        {
            using (var helper = new COMHelper())
            {
                // Without a strategy nothing is written and false is returned.
                if (_persistanceStrategy != null)
                {
                    var inspectorItem = inspector.CurrentItem;
                    helper.Add(inspectorItem);
                    if (inspectorItem != null)
                    {
                        _persistanceStrategy.PersistToggleState(inspectorItem, state);
                        return true;
                    }
                }
            }
            return false;
        }

        protected virtual void RaisePressed()
        {
            var handler = Pressed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void RaiseUnpressed()
        {
            var handler = Unpressed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
