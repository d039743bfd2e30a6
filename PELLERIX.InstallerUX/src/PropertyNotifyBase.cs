/*
 * Base class for view models: it implements INotifyPropertyChanged, and OnPropertyChanged raises
 * the event for one property name.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace PELLERIX.InstallerUX
{
    public abstract class PropertyNotifyBase : INotifyPropertyChanged
    {
        protected PropertyNotifyBase()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Calls to this method are removed from builds that do not define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            var descriptor = TypeDescriptor.GetProperties(this)[propertyName];
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a listener that unsubscribes between the
            // null test and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }
}
