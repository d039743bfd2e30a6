/*
 * Holds one value's display state (key, caption, visibility, start and current text, average, two
 * numeric values, warning and limit flags) as a bindable object. Each setter stores the new value
 * and then calls OnPropertyChanged from PropertyNotifyBase with the property's name, so listeners
 * can refresh. Order is the only property that stores without notifying.
 */
using static GARVATRO.Database.Common;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
	public class RemoteTrainingValue : PropertyNotifyBase
	{
		ValueKey _key;
		public ValueKey Key
        {
			get { return _key; }
			set
			{
				_key = value;
                // The string passed must match the property name exactly; a misspelled name still
                // compiles but raises a notification that listeners will not match.
                OnPropertyChanged("Key");
			}
        }
		string _caption;
		public string Caption
		{
			get { return _caption; }
			set
			{
				_caption = value;
				OnPropertyChanged("Caption");
			}
		}
		bool _visible;
		public bool Visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				OnPropertyChanged("Visible");
			}
		}
		string _startValue;
		public string StartValue
		{
			get { return _startValue; }
			set
			{
				_startValue = value;
				OnPropertyChanged("StartValue");
			}
		}
		string _value;
		public string Value
		{
			get { return _value; }
			set
			{
				// Setters notify on every assignment, even when the new value equals the current
				// one, so listeners may receive repeated events.
				_value = value;
				OnPropertyChanged("Value");
			}
		}
		string _average;
		public string Average
		{
			get { return _average; }
			set
			{
				_average = value;
				OnPropertyChanged("Average");
			}
		}
		double _doubleValue;
		public double DoubleValue
		{
			get { return _doubleValue; }
			set
			{
				_doubleValue = value;
				OnPropertyChanged("DoubleValue");
			}
		}
		double _doubleValue2;
		public double DoubleValue2
		{
			get { return _doubleValue2; }
			set
			{
				_doubleValue2 = value;
                OnPropertyChanged("DoubleValue2");
			}
		}
		bool _automatic;
		public bool Automatic
		{
			get { return _automatic; }
			set
			{
				_automatic = value;
				OnPropertyChanged("Automatic");
			}
		}
		bool _hasGearView;
		public bool HasGearView
		{
			get { return _hasGearView; }
			set
			{
				_hasGearView = value;
				OnPropertyChanged("HasGearView");
			}
		}
		int _backgroundWarning;
		public int BackgroundWarning
		{
			get { return _backgroundWarning; }
			set
			{
				_backgroundWarning = value;
				OnPropertyChanged("BackgroundWarning");
			}
		}
		bool _overMaxLimit;
		public bool OverMaxLimit
		{
			get { return _overMaxLimit; }
			set
			{
				_overMaxLimit = value;
				OnPropertyChanged("OverMaxLimit");
			}
		}
		bool _underMinLimit;
		public bool UnderMinLimit
		{
			get { return _underMinLimit; }
			set
			{
				_underMinLimit = value;
				OnPropertyChanged("UnderMinLimit");
			}
		}
		int _order;
		public int Order
		{
			get { return _order; }
			set
			{
				// Nothing is raised here, so changing Order alone does not make bound listeners
				// refresh.
				_order = value;
			}
		}
		/// <summary>
		/// Fields keep their defaults until set: strings null, numbers zero, flags false.
		/// </summary>
		public RemoteTrainingValue()
		{
		}
	}
}
