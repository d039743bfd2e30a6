using System.ComponentModel;

namespace PELLERIX.CommonPCL
{
	/// <summary>
	/// Base of the observable model classes. PropertyChanged is raised through the platform's
	/// IPropertyNotifyBase (on Windows: queued on the UI dispatcher).
	/// </summary>
	public class PropertyNotifyBase : INotifyPropertyChanged
	{
		/// <summary>
		/// When set, the platform counts the notifications per property.
		/// </summary>
		public static bool ActivateProfiling = false;

		private IPropertyNotifyBase _notifier;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The current subscribers of PropertyChanged (null when there are none).
		/// </summary>
		public PropertyChangedEventHandler GetPropertyChangedHandler()
		{
			return PropertyChanged;
		}

		public virtual void OnPropertyChanged(string propertyName)
		{
			if (_notifier == null)
			{
				_notifier = Helper.Platform.CreatePropertyNotifyBase(this);
			}
			_notifier.OnPropertyChanged(propertyName);
		}
	}
}
