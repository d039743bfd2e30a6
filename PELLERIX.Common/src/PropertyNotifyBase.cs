using System.ComponentModel;

namespace PELLERIX.Common
{
    /// <summary>
    /// The WPF side's name of PELLERIX.CommonPCL.PropertyNotifyBase (same notifier, same profiling
    /// flag), with the form that raises the change at once on the calling thread.
    /// </summary>
    public class PropertyNotifyBase : PELLERIX.CommonPCL.PropertyNotifyBase
    {
        /// <summary>
        /// With async the change goes through the platform's notifier (queued on the UI thread),
        /// like OnPropertyChanged(name); without, the subscribers are called now.
        /// </summary>
        public void OnPropertyChanged(string propertyName, bool async)
        {
            if (async)
            {
                OnPropertyChanged(propertyName);
                return;
            }
            PropertyChangedEventHandler handler = GetPropertyChangedHandler();
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
