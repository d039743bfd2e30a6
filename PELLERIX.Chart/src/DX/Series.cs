/*
 * Defines an abstract chart series that reads X and Y values from the items of an enumerable Data
 * source. It finds the item properties named by XMember and YMember by reflection and turns their
 * values into doubles. Data, XMember, YMember and the two axes are dependency properties. Their
 * change callbacks rebuild the cached PropertyInfo pair, set the dirty flags and redraw through
 * Refresh. An optional DataMutex is held in reader mode while properties are looked up, and change
 * notifications from an observable Data collection mark the series dirty and redraw it unless
 * StopCollectionChanged is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using PELLERIX.Chart.DX.Elements2D;

namespace PELLERIX.Chart.DX
{
	public abstract class Series : TextModel2DBase
	{
		protected Graph _parentGraph;

		/// <summary>
		/// Cached reflection info for the X value; stays null while Data is empty or no public
		/// property on its first item has the XMember name.
		/// </summary>
		internal PropertyInfo _xMemberProperty;
		protected IValueConverter _xMemberConverter = null;
		internal PropertyInfo _yMemberProperty;
		protected IValueConverter _yMemberConverter = null;

		/// <summary>
		/// Lock object shared with whoever fills Data; LockData and ReleaseData act only on a
		/// Mutex, a ReaderWriterLock or a CommonPCL.IReaderWriterLock, and any other type is
		/// ignored.
		/// </summary>
		protected object _dataMutex = null;

		public abstract void Remove();

		// Some event handlers
		protected abstract void chartCanvas_MouseMove(object sender, MouseEventArgs e);
		protected abstract void chartCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e);
		protected abstract void chartCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e);
		protected abstract void chartCanvas_PreviewMouseMove(object sender, MouseEventArgs e);
		protected abstract void chartCanvas_MouseLeave(object sender, MouseEventArgs e);
		protected abstract void chartCanvas_KeyUp(object sender, System.Windows.Input.KeyEventArgs e);
		protected abstract void chartCanvas_KeyDown(object sender, System.Windows.Input.KeyEventArgs e);

		internal Graph ParentGraph
		{
			get
			{
				return _parentGraph;
			}
			set
			{
				_parentGraph = value;
			}
		}

		public virtual void Attach()
		{

		}

		#region Public Properties

		public Axis XAxis
		{
			get 
			{ 
				return (Axis)GetValue(XAxisProperty); 
			}
			set 
			{ 
				SetValue(XAxisProperty, value); 
			}
		}

		public Axis YAxis
		{
			get 
			{ 
				return (Axis)GetValue(YAxisProperty); 
			}
			set 
			{ 
				SetValue(YAxisProperty, value); 
			}
		}

		public string XMember
		{
			get
			{
				return (string)GetValue(XMemberProperty);
			}
			set
			{
				SetValue(XMemberProperty, value);
			}
		}

		public IValueConverter XMemberConverter
		{
			get
			{
				return _xMemberConverter;
			}
			set
			{
				_xMemberConverter = value;
			}
		}

		public string YMember
		{
			get
			{
				return (string)GetValue(YMemberProperty);
			}
			set
			{
				SetValue(YMemberProperty, value);
			}
		}

		public IValueConverter YMemberConverter
		{
			get
			{
				return _yMemberConverter;
			}
			set
			{
				_yMemberConverter = value;
			}
		}

		#endregion

		#region Construction

		public Series()
		{
			StopCollectionChanged = false;
		}

		#endregion

		#region Data locking

		/// <summary>
		/// Blocks with no timeout until the lock is held, taking only a reader lock for the
		/// reader/writer kinds; each call must be paired with ReleaseData, as updatePropertyInfos
		/// does in its finally block.
		/// </summary>
		internal void LockData()
		{
			if (_dataMutex != null)
			{
				if (_dataMutex is Mutex)
				{
					((Mutex)_dataMutex).WaitOne();
				}
				else
				{
					if (_dataMutex is ReaderWriterLock)
					{
						((ReaderWriterLock)_dataMutex).AcquireReaderLock(Timeout.Infinite);
					}
					else
					{
						if (_dataMutex is CommonPCL.IReaderWriterLock)
						{
							((CommonPCL.IReaderWriterLock)_dataMutex).AcquireReaderLock(Timeout.Infinite);
						}
					}
				}
			}
		}

		internal void ReleaseData()
		{
			if (_dataMutex != null)
			{
				if (_dataMutex is Mutex)
				{
					((Mutex)_dataMutex).ReleaseMutex();
				}
				else
				{
					if (_dataMutex is ReaderWriterLock)
					{
						((ReaderWriterLock)_dataMutex).ReleaseReaderLock();
					}
					else
					{
						if (_dataMutex is CommonPCL.IReaderWriterLock)
						{
							((CommonPCL.IReaderWriterLock)_dataMutex).ReleaseReaderLock();
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Starts true, so the data counts as changed until something clears the flag.
		/// </summary>
		private bool dataChanged = true;

		protected bool hardRefresh = true;

		#region Data Loading

		/// <summary>
		/// Both cached properties are reset before the lookup, so an empty collection leaves them
		/// null. Only the first item is inspected, so every item is expected to expose the same
		/// properties. Because of the else branch, when XMember and YMember name the same property
		/// only the X property is set.
		/// </summary>
		protected virtual void updatePropertyInfos()
		{ 
			if(Data != null)
			{
				LockData();
				try
				{

				var e = Data.GetEnumerator();
				_xMemberProperty = null;
				_yMemberProperty = null;
				if (e.MoveNext())
				{
					// Uses the runtime type of the first item, not the declared element type of
					// Data.
					PropertyInfo[] fi = e.Current.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);

					foreach (PropertyInfo f in fi)
					{
						if (f.Name == this.XMember)
						{
							_xMemberProperty = f;
						}
						else
						{
							if (f.Name == this.YMember)
							{
								_yMemberProperty = f;
							}
						}
					}
				}
				}
				finally
				{
					ReleaseData();
				}
			}
		}


		/// <summary>
		/// Retries the lookup only when a cached property is missing, and returns true only when
		/// both are resolved; for example, it returns false while Data is empty or when YMember
		/// matches no property.
		/// </summary>
		public virtual bool CheckPropertyInfo()
		{
			if (_xMemberProperty == null || _yMemberProperty == null)
			{
				updatePropertyInfos();
			}
			if (_xMemberProperty == null || _yMemberProperty == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns 0 for a null item or property, and also when reading or converting throws, after
		/// writing the error to the trace; a bad item therefore counts as 0 instead of ending the
		/// caller's loop.
		/// </summary>
		internal double getValue(object o, PropertyInfo prop)
		{
			if (prop == null || o == null)
				return 0;
			try
			{ 
				var u = prop.GetValue(o, null);
				return Helper.CastValueToDouble(u);
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Series::getValue() -> " + e.Message + "\r\n" + e.StackTrace);
			}
			return 0;
		}

		/// <summary>
		/// For a null or empty collection the results stay inverted (minX =
		/// MaxValue, maxX = MinValue), so callers must check for that. For X values 3, 1, 2 the
		/// result is minX 1 and maxX 3.
		/// </summary>
		public void GetMinMax(out double minX, out double maxX, out double minY, out double maxY)
		{
			minX = double.MaxValue;
			maxX = double.MinValue;
			minY = double.MaxValue;
			maxY = double.MinValue;
			if (Data == null)
				return;
			// Uses the cached properties without calling CheckPropertyInfo, so unresolved members
			// make every value 0.
			foreach (var o in Data)
			{
				double convertedValueX = (double)getValue(o, _xMemberProperty);
				// convert 
				if (XMemberConverter != null)
				{
					// The converter's result is unboxed straight to double, so a converter that
					// returns any other type throws InvalidCastException here.
					convertedValueX = (double)XMemberConverter.Convert(convertedValueX, typeof(double), null, null);
				}
				double convertedValueY = (double)getValue(o, _yMemberProperty);
				// convert 
				if (_yMemberConverter != null)
				{
					convertedValueY = (double)_yMemberConverter.Convert(convertedValueY, typeof(double), null, null);
				}
				if (convertedValueX < minX)
				{
					minX = convertedValueX;
				}
				if (convertedValueX > maxX)
				{
					maxX = convertedValueX;
				}
				if (convertedValueY < minY)
				{
					minY = convertedValueY;
				}
				if (convertedValueY > maxY)
				{
					maxY = convertedValueY;
				}
			}
		}
		#endregion

		/// <summary>
		/// A visibility change redraws the series before the base class handles the change.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.Property == Element2D.VisibilityProperty)
			{
				Refresh();
			}
			base.OnPropertyChanged(e);
		}

		#region Public Properties
        
		public object DataMutex
		{
			get
			{
				return _dataMutex;
			}
			set
			{
				_dataMutex = value;
			}
		}

		public bool DataChanged
		{
			get
			{
				return dataChanged;
			}
			set
			{
				dataChanged = value;
			}
		}

		/// <summary>
		/// Setting true also sets DataChanged; setting false leaves DataChanged unchanged.
		/// </summary>
		public bool HardRefresh
		{
			get
			{
				return hardRefresh;
			}
			set
			{
				hardRefresh = value;
				if (hardRefresh)
				{
					DataChanged = true;
				}
			}
		}

		public IEnumerable Data
		{
			get 
			{ 
				return (IEnumerable)GetValue(DataProperty); 
			}
			set 
			{ 
				SetValue(DataProperty, value); 
			}
		}

		/// <summary>
		/// When true, collection notifications still set the dirty flags but skip the automatic
		/// redraw.
		/// </summary>
		public bool StopCollectionChanged
		{
			get;set;
		}

		#endregion

		/// <summary>
		/// Changing either axis redraws the series right away.
		/// </summary>
		public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register(
			"XAxis", typeof(Axis), typeof(Series),
			new PropertyMetadata(null, (o, e) =>
			{
				(o as Series).DoAutoRefresh();
			}));

		public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register(
			"YAxis", typeof(Axis), typeof(Series),
			new PropertyMetadata(null, (o, e) =>
			{
				(o as Series).DoAutoRefresh();
			}));

		/// <summary>
		/// The default is "X"; a change looks up the properties again, forces a hard refresh and
		/// redraws.
		/// </summary>
		public static readonly DependencyProperty XMemberProperty = DependencyProperty.Register(
			"XMember", typeof(string), typeof(Series),
			new PropertyMetadata("X", (o, e) => 
			{
				(o as Series).updatePropertyInfos();
				(o as Series).HardRefresh = true;
				(o as Series).DoAutoRefresh();
				
			}));

		public static readonly DependencyProperty YMemberProperty = DependencyProperty.Register(
			"YMember", typeof(string), typeof(Series),
			new PropertyMetadata("Y", (o, e) => 
			{
				(o as Series).updatePropertyInfos();
				(o as Series).HardRefresh = true;
				(o as Series).DoAutoRefresh();
			}));

		/// <summary>
		/// Moves the CollectionChanged subscription from the old collection to the new one, so the
		/// old collection stops driving this series. Unlike a member change, it marks the data
		/// changed but does not redraw.
		/// </summary>
		public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
			"Data", typeof(IEnumerable), typeof(Series),
			new PropertyMetadata(null, (o, e) =>
			{
				Series s = o as Series;
				if (e.OldValue != null && e.OldValue is INotifyCollectionChanged)
				{
					(e.OldValue as INotifyCollectionChanged).CollectionChanged -= s.Series_CollectionChanged;
				}
				if (s.Data is INotifyCollectionChanged)
				{
					(s.Data as INotifyCollectionChanged).CollectionChanged += s.Series_CollectionChanged;
				}
				s.updatePropertyInfos();
				s.DataChanged = true;
			}));

		void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			DataChanged = true;
			// Looks up the properties again only when items arrive and a property is still
			// missing, which covers data that started out empty.
			if (e.NewItems != null && e.NewItems.Count > 0)
			{
				if (_xMemberProperty == null || _yMemberProperty == null)
				{
					updatePropertyInfos();
				}
			}
			switch (e.Action)
			{
				// Added items leave HardRefresh alone; removes, replaces and resets set it, which
				// also sets DataChanged.
				case NotifyCollectionChangedAction.Add:
					break;
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Reset:
					HardRefresh = true;
					break;
				default:
					break;
			}
			if(StopCollectionChanged)
			{
				return;
			}
			DataChanged = true;
			DoAutoRefresh();
		}

		/// <summary>
		/// Invalidates the whole scene node; subclasses may override this to do more.
		/// </summary>
		public virtual void Refresh()
		{
			SceneNode.InvalidateAll();
		}

		/// <summary>
		/// Sends every automatic redraw through Refresh, so an override of Refresh also applies
		/// here.
		/// </summary>
		internal void DoAutoRefresh()
		{
			Refresh();
		}
	}
}
