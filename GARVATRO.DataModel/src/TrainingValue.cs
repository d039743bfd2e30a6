/*
 * TrainingValue models one training value, identified by a ValueKey, with a caption, a start
 * value, two visibility flags combined into Visible, and a list of per-user values. The computed
 * members MultiUser, CurrentUser, User1 to User10 and BackgroundWarning all read that list, so
 * every method that changes the list re-raises their change notifications. CurrentUser maps the
 * data model's current camera player through the shared UserPositions list to an index in this
 * list, under that list's reader lock. Each constructor subscribes to the singleton data model so
 * a camera-player change re-raises CurrentUser.
 */
using System.Collections.Generic;
using static GARVATRO.Database.Common;
using PELLERIX.CommonPCL;
namespace GARVATRO.DataModel
{
	public class TrainingValue : PropertyNotifyBase
	{
		/// <summary>
		/// Visibility is split into two flags that are set separately; Visible is true only while
		/// both are true.
		/// </summary>
		private bool _visibleBySettings;
		private bool _visibleByTraining;
		/// <summary>
		/// Positions in this list are the indexes that UserPositions entries give as ValueIndex,
		/// and that User1 to User10 read.
		/// </summary>
		private List<TrainingUserValue> _userValues;
		private string _caption;
		private string _startValue;
		private ValueKey _key;
		private TrainingValueList _parent;
		/// <summary>
		/// This constructor leaves the caption null and the start value empty.
		/// </summary>
		public TrainingValue(TrainingValueList parent, ValueKey key)
		{
			this._parent = parent;
			this._key = key;
			this._visibleBySettings = true;
			this._visibleByTraining = true;
			this._userValues = new List<TrainingUserValue>();
			this._startValue = "";
			// Listening to the model lets CurrentUser bindings refresh when the camera player
			// changes, even though this object's own state does not change.
			GARVATRODataModel.Instance.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.DataModel_PropertyChanged);
		}
		public TrainingValue(TrainingValueList parent, ValueKey key, string caption)
		{
			this._parent = parent;
			this._caption = caption;
			this._key = key;
			this._visibleBySettings = true;
			this._visibleByTraining = true;
			this._userValues = new List<TrainingUserValue>();
			this._startValue = "";
			GARVATRODataModel.Instance.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.DataModel_PropertyChanged);
		}
		public TrainingValue(TrainingValueList parent, ValueKey key, string caption, string startValue)
		{
			this._parent = parent;
			this._caption = caption;
			this._key = key;
			this._visibleBySettings = true;
			this._visibleByTraining = true;
			this._userValues = new List<TrainingUserValue>();
			this._startValue = startValue;
			GARVATRODataModel.Instance.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.DataModel_PropertyChanged);
		}
		public bool Visible
		{
			get
			{
				// Visible has no setter; it changes only through the two flag setters, which both
				// raise its notification.
				return this._visibleByTraining && this._visibleBySettings;
			}
		}
		public bool VisibleByTraining
		{
			get
			{
				return this._visibleByTraining;
			}
			set
			{
				// Notifications are raised only on a real change, so setting the same value again
				// is silent.
				bool changed = value != this._visibleByTraining;
				if (changed)
				{
					this._visibleByTraining = value;
					this.OnPropertyChanged("VisibleByTraining");
					// Visible is derived from this flag, so it is re-raised as well.
					this.OnPropertyChanged("Visible");
				}
			}
		}
		public bool VisibleBySettings
		{
			get
			{
				return this._visibleBySettings;
			}
			set
			{
				bool changed = value != this._visibleBySettings;
				if (changed)
				{
					this._visibleBySettings = value;
					this.OnPropertyChanged("VisibleBySettings");
					this.OnPropertyChanged("Visible");
				}
			}
		}
		public string Caption
		{
			get
			{
				return this._caption;
			}
			set
			{
				bool changed = value != this._caption;
				if (changed)
				{
					this._caption = value;
					this.OnPropertyChanged("Caption");
				}
			}
		}
		public ValueKey Key
		{
			get
			{
				return this._key;
			}
			// Unlike Caption and the visibility flags, setting Key raises no change notification,
			// though IsGear and IsNotGear depend on it.
			set
			{
				this._key = value;
			}
		}
		public bool InTraining
		{
			get
			{
				// InTraining is not stored here and is read from the parent list on every get.
				return this._parent.InTraining;
			}
		}
		/// <summary>
		/// BackgroundWarning is computed from the user values, so this re-raises its notification
		/// after the underlying user value changes.
		/// </summary>
		public void UpdateBackgroundWarning()
		{
			this.OnPropertyChanged("BackgroundWarning");
		}
		public int BackgroundWarning
		{
			get
			{
				// The warning is passed through only when there is exactly one user value; with
				// zero or two or more entries it reads 0.
				return (this._userValues.Count == 1) ? this._userValues[0].BackgroundWarning : 0;
			}
		}
		public List<TrainingUserValue> UserValues
		{
			get
			{
				return this._userValues;
			}
		}
		/// <summary>
		/// Replaces every entry with count fresh non-ghost values; a count of zero or less leaves
		/// the list empty because the loop never runs.
		/// </summary>
		public void setUserValueCount(int count)
		{
			this._userValues.Clear();
			int lastIndex = count - 1;
			for (int i = 0; i <= lastIndex; i++)
			{
				this._userValues.Add(new TrainingUserValue(this, false));
			}
			this.OnPropertyChanged("MultiUser");
			this.OnPropertyChanged("CurrentUser");
			// All ten UserN names are raised whatever the new count, since any of them may have
			// switched between an entry and null.
			this.OnPropertyChanged("User1");
			this.OnPropertyChanged("User2");
			this.OnPropertyChanged("User3");
			this.OnPropertyChanged("User4");
			this.OnPropertyChanged("User5");
			this.OnPropertyChanged("User6");
			this.OnPropertyChanged("User7");
			this.OnPropertyChanged("User8");
			this.OnPropertyChanged("User9");
			this.OnPropertyChanged("User10");
		}
		/// <summary>
		/// Appends one ghost value (second constructor argument true) after the existing entries,
		/// so earlier indexes stay the same.
		/// </summary>
		public void addGhostUser()
		{
			this._userValues.Add(new TrainingUserValue(this, true));
			this.OnPropertyChanged("MultiUser");
			this.OnPropertyChanged("CurrentUser");
			this.OnPropertyChanged("User1");
			this.OnPropertyChanged("User2");
			this.OnPropertyChanged("User3");
			this.OnPropertyChanged("User4");
			this.OnPropertyChanged("User5");
			this.OnPropertyChanged("User6");
			this.OnPropertyChanged("User7");
			this.OnPropertyChanged("User8");
			this.OnPropertyChanged("User9");
			this.OnPropertyChanged("User10");
		}
		public void removeGhostUsers()
		{
			// The loop runs backward so RemoveAt does not shift entries not yet visited; with
			// ghosts at 1 and 2 in a list of 3, index 2 goes first, then 1.
			for (int i = this._userValues.Count - 1; i >= 0; i += -1)
			{
				bool isGhost = this._userValues[i].IsGhost;
				if (isGhost)
				{
					this._userValues.RemoveAt(i);
				}
			}
			this.OnPropertyChanged("MultiUser");
			this.OnPropertyChanged("CurrentUser");
			this.OnPropertyChanged("User1");
			this.OnPropertyChanged("User2");
			this.OnPropertyChanged("User3");
			this.OnPropertyChanged("User4");
			this.OnPropertyChanged("User5");
			this.OnPropertyChanged("User6");
			this.OnPropertyChanged("User7");
			this.OnPropertyChanged("User8");
			this.OnPropertyChanged("User9");
			this.OnPropertyChanged("User10");
		}
		/// <summary>
		/// Returns null when the camera player is outside UserPositions or its ValueIndex is
		/// outside this list; e.g. player 1 with ValueIndex 3 and only 2 entries gives null.
		/// </summary>
		public TrainingUserValue CurrentUser
		{
			get
			{
				TrainingUserValue result = null;
				// A timeout of -1 waits without limit; holding the lock keeps UserPositions steady
				// between the count check and the indexed read.
				GARVATRODataModel.Instance.UserPositionsMutex.AcquireReaderLock(-1);
				try
				{
					int currentCameraPlayer = GARVATRODataModel.Instance.CurrentCameraPlayer;
					bool playerInRange = currentCameraPlayer >= 0 && currentCameraPlayer < GARVATRODataModel.Instance.UserPositions.Count;
					if (playerInRange)
					{
						int valueIndex = GARVATRODataModel.Instance.UserPositions[currentCameraPlayer].ValueIndex;
						bool valueInRange = valueIndex >= 0 && valueIndex < this._userValues.Count;
						if (valueInRange)
						{
							result = this._userValues[valueIndex];
						}
					}
				}
				finally
				{
					// Released in finally so the lock is not left held if a read throws.
					GARVATRODataModel.Instance.UserPositionsMutex.ReleaseReaderLock();
				}
				return result;
			}
		}
		public TrainingUserValue User1
		{
			get
			{
				// Each UserN getter returns entry N-1 or null when the list is shorter; with 3
				// entries, User4 to User10 are null.
				bool hasEntry = this._userValues.Count > 0;
				TrainingUserValue result;
				if (hasEntry)
				{
					result = this._userValues[0];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public TrainingUserValue User2
		{
			get
			{
				bool hasEntry = this._userValues.Count > 1;
				TrainingUserValue result;
				if (hasEntry)
				{
					result = this._userValues[1];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public TrainingUserValue User3
		{
			get
			{
				bool hasEntry = this._userValues.Count > 2;
				TrainingUserValue result;
				if (hasEntry)
				{
					result = this._userValues[2];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public TrainingUserValue User4
		{
			get
			{
				bool hasEntry = this._userValues.Count > 3;
				TrainingUserValue result;
				if (hasEntry)
				{
					result = this._userValues[3];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public TrainingUserValue User5
		{
			get
			{
				bool hasEntry = this._userValues.Count > 4;
				TrainingUserValue result;
				if (hasEntry)
				{
					result = this._userValues[4];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public TrainingUserValue User6
		{
			get
			{
				bool hasEntry = this._userValues.Count > 5;
				TrainingUserValue result;
				if (hasEntry)
				{
					result = this._userValues[5];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public TrainingUserValue User7
		{
			get
			{
				bool hasEntry = this._userValues.Count > 6;
				TrainingUserValue result;
				if (hasEntry)
				{
					result = this._userValues[6];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public TrainingUserValue User8
		{
			get
			{
				bool hasEntry = this._userValues.Count > 7;
				TrainingUserValue result;
				if (hasEntry)
				{
					result = this._userValues[7];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public TrainingUserValue User9
		{
			get
			{
				bool hasEntry = this._userValues.Count > 8;
				TrainingUserValue result;
				if (hasEntry)
				{
					result = this._userValues[8];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public TrainingUserValue User10
		{
			get
			{
				bool hasEntry = this._userValues.Count > 9;
				TrainingUserValue result;
				if (hasEntry)
				{
					result = this._userValues[9];
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		public bool MultiUser
		{
			get
			{
				// Ghost entries count here, so adding a ghost to a one-user list makes MultiUser
				// true.
				return this._userValues.Count > 1;
			}
		}
		/// <summary>
		/// Because InTraining is read from the parent, nothing here notices its change; this method
		/// re-raises the notification on request.
		/// </summary>
		public void refreshInTraining()
		{
			this.OnPropertyChanged("InTraining");
		}
		public string StartValue
		{
			get
			{
				return this._startValue;
			}
		}
		public bool IsGear
		{
			get
			{
				// IsGear and IsNotGear are exact opposites, both derived from Key.
				return this._key == ValueKey.vkGear;
			}
		}
		public bool IsNotGear
		{
			get
			{
				return this._key != ValueKey.vkGear;
			}
		}
		private void DataModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only CurrentCameraPlayer changes on the model matter here; every other property name
			// is ignored.
			bool cameraChanged = e.PropertyName == "CurrentCameraPlayer";
			if (cameraChanged)
			{
				this.OnPropertyChanged("CurrentUser");
			}
		}
	}
}
