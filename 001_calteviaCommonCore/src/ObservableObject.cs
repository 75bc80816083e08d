/*
 * Base for classes that report property changes through INotifyPropertyChanged: derived setters
 * call RaisePropertyChanged, or its alias OnPropertyChanged, with the property name, and a
 * debug-only check can test that name against the object's real properties.
 */
using System.CodeDom;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        private bool _throwOnInvalidPropertyName;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ObservableObject()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void RaisePropertyChanged(string propertyName)
        {
            // Copied into a local so that a handler removed between the null check and the call
            // cannot leave a null delegate to invoke.
            var eventHandler = PropertyChanged;
            if (eventHandler != null)
            {
                var eventArgs = new PropertyChangedEventArgs(propertyName);
                eventHandler(this, eventArgs);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are removed from callers compiled
        /// without DEBUG.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Conditional("DEBUG"), DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Null or empty names pass, since INotifyPropertyChanged uses them to mean that every
            // property changed.
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                var text = "Invalid property name: " + propertyName;
                // The message is used only when throwing; with the default false setting, an
                // unknown name passes silently.
                if (ThrowOnInvalidPropertyName)
                {
                    throw new System.ArgumentException(text);
                }
            }
        }

        /// <summary>
        /// The backing field starts false and the setter is private, so derived classes turn
        /// throwing on by overriding this getter.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _throwOnInvalidPropertyName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _throwOnInvalidPropertyName = value;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
    }
}
