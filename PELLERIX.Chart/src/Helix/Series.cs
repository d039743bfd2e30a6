/*
 * Base for chart series that read points from any IEnumerable bound to Data, taking X and Y from
 * the public properties named by XMember and YMember, "X" and "Y" by default. The matching
 * PropertyInfos are found by reflection on the first item and cached; getValue reads them as
 * doubles and the optional converters reshape them, as GetMinMax does for each item. Replacing
 * Data, editing an observed collection or renaming a member rescans the properties, sets the
 * DataChanged or HardRefresh flags and, through DoAutoRefresh, asks the parent Graph to redraw. An
 * optional DataMutex object guards the scans; subclasses supply the scene node and the canvas
 * input handlers.
 */
using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Elements2D;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using PELLERIX.CommonPCL;

namespace PELLERIX.Chart.Helix
{
    [TypeConverter(typeof(StringTypeConverter<Series>))]
    public abstract class Series : TextModel2DBase
    {
		#region Own Fields

        /// <summary>
        /// Stays null until a Graph assigns ParentGraph; while null, DoAutoRefresh does nothing.
        /// </summary>
        protected Graph _parentGraph = null;

        /// <summary>
        /// Resolved from the first item's type only; null means not resolved. An item of another
        /// type makes the reflective read in getValue throw, which yields 0 for that item.
        /// </summary>
        internal PropertyInfo _xMemberProperty = null;
        /// <summary>
        /// Plain fields rather than dependency properties, so changing a converter triggers no
        /// rescan or refresh.
        /// </summary>
        protected IValueConverter _xMemberConverter = null;

        internal PropertyInfo _yMemberProperty = null;
        protected IValueConverter _yMemberConverter = null;

        /// <summary>
        /// May hold a Mutex, a ReaderWriterLock or an IReaderWriterLock; any other object makes
        /// LockData and ReleaseData do nothing, and null means no locking.
        /// </summary>
        protected object _dataMutex = null;

        #endregion

        #region Abstract Methods

        public abstract void Remove();

        protected abstract void chartCanvas_MouseMove( object sender, System.Windows.Input.MouseEventArgs e );
        protected abstract void chartCanvas_MouseLeftButtonUp( object sender, System.Windows.Input.MouseButtonEventArgs e );
        protected abstract void chartCanvas_MouseLeftButtonDown( object sender, System.Windows.Input.MouseButtonEventArgs e );
        protected abstract void chartCanvas_PreviewMouseMove( object sender, System.Windows.Input.MouseEventArgs e );
        protected abstract void chartCanvas_MouseLeave( object sender, System.Windows.Input.MouseEventArgs e );
        protected abstract void chartCanvas_KeyUp( object sender, System.Windows.Input.KeyEventArgs e );
        protected abstract void chartCanvas_KeyDown( object sender, System.Windows.Input.KeyEventArgs e );
        #endregion

        #region Properties
        internal Graph ParentGraph
        {
            get { return _parentGraph; }
            set { _parentGraph = value; }
        }

        public Axis XAxis
        {
            get { return (Axis)GetValue(XAxisProperty); }
            set { SetValue(XAxisProperty, value); }
        }

        public Axis YAxis
        {
            get { return (Axis)GetValue(YAxisProperty); }
            set { SetValue(YAxisProperty, value); }
        }

        public string XMember
        {
            get { return (string)GetValue(XMemberProperty); }
            set { SetValue(XMemberProperty, value); }
        }

        public IValueConverter XMemberConverter
        {
            get { return _xMemberConverter; }
            set { _xMemberConverter = value; }
        }

        public string YMember
        {
            get { return (string)GetValue(YMemberProperty); }
            set { SetValue(YMemberProperty, value); }
        }

        public IValueConverter YMemberConverter
        {
            get { return _yMemberConverter; }
            set { _yMemberConverter = value; }
        }
        #endregion

        #region Constructors and Common Routines

        bool dataChanged = true;  // erst einmal dafuer sorgen, dass die Daten gemappt werden
        protected bool hardRefresh = true;      // erst einmal dafuer sorgen, dass die Daten gemappt werden

        public Series()
        {
            StopCollectionChanged = false;
        }

        /// <summary>
        /// Takes the lock matching the object's type, checked in this order; the reader locks pass
        /// -1, which waits without timeout. Only reader locks are taken, so code that changes Data
        /// has to hold the writer side of the same lock to be kept out. Each call must be matched
        /// by ReleaseData on the same thread.
        /// </summary>
        internal void LockData()
        {
            if( _dataMutex != null )
            {
                if( _dataMutex is Mutex )
                    ( _dataMutex as Mutex ).WaitOne();
                else if( _dataMutex is ReaderWriterLock )
                    ( _dataMutex as ReaderWriterLock ).AcquireReaderLock( -1 );
                else if( _dataMutex is IReaderWriterLock )
                    ( _dataMutex as IReaderWriterLock).AcquireReaderLock( -1 );
            }
        }

        /// <summary>
        /// Mirrors LockData's type checks; a Mutex not held by the calling thread makes
        /// ReleaseMutex throw.
        /// </summary>
        internal void ReleaseData()
        {
            if( _dataMutex != null )
            {
                if( _dataMutex is Mutex )
                    ( _dataMutex as Mutex ).ReleaseMutex();
                else if( _dataMutex is ReaderWriterLock )
                    ( _dataMutex as ReaderWriterLock ).ReleaseReaderLock();
                else if( _dataMutex is IReaderWriterLock )
                    ( _dataMutex as IReaderWriterLock ).ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Runs under the data lock, and the finally block releases it even if enumeration throws.
        /// Names are compared exactly and case-sensitively, and the else-if lets a property fill
        /// only one slot: if XMember and YMember are both "Value", only _xMemberProperty is set.
        /// With null Data the cached properties keep their previous values.
        /// </summary>
        protected virtual void updatePropertyInfos()
        {
            if (Data != null)
            {
                LockData();
                try
                {
                // read property info for x and y only once per series
                IEnumerator etor = Data.GetEnumerator();
                // Cleared first, so an empty Data leaves both unresolved instead of keeping
                // properties from an earlier member name or item type.
                _xMemberProperty = null;
                _yMemberProperty = null;
                if (etor.MoveNext())
                {
                    PropertyInfo[] props = etor.Current.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    foreach (PropertyInfo pi in props)
                    {
                        if (pi.Name == XMember)
                            _xMemberProperty = pi;
                        else if (pi.Name == YMember)
                            _yMemberProperty = pi;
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
        /// Rescans only while a property is missing, so on an empty collection each call scans
        /// again and returns false; once both resolve it returns true without touching Data.
        /// </summary>
        public virtual bool CheckPropertyInfo()
        {
            if (_xMemberProperty == null || _yMemberProperty == null)
            {
                updatePropertyInfos();
            }
            return (_xMemberProperty != null && _yMemberProperty != null);
        }

        /// <summary>
        /// Returns 0 for a null item or unresolved property, and also when reading or converting
        /// throws, after writing the error to the trace, so a 0 here cannot be told apart from a
        /// real 0.
        /// </summary>
        internal double getValue(object o, PropertyInfo prop)
        {
            if (prop == null || o == null)
                return 0;

            try
            {
                // read value of x by reflection
                object objval = prop.GetValue(o, null);
                return Helper.CastValueToDouble(objval);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Series::getValue() -> " + ex.Message + "\r\n" + ex.StackTrace);
            }
            return 0;
        }
        #endregion

        #region Public Routines
        /// <summary>
        /// With empty or null Data the results stay inverted, for example minX = double.MaxValue and
        /// maxX = double.MinValue, so callers must check for that. The data lock is not taken here.
        /// </summary>
        public void GetMinMax(out double minX, out double maxX, out double minY, out double maxY)
        {
            // Example: X values 3, 1 and 4 give minX 1 and maxX 4. If a property is unresolved,
            // getValue yields 0 for every item, so that axis reports both min and max as 0.
            minX = double.MaxValue;
            maxX = double.MinValue;
            minY = double.MaxValue;
            maxY = double.MinValue;
            if (Data == null) return;

            foreach (Object o in Data)
            {
                double valueX = getValue(o, _xMemberProperty);
                // The converter gets an already converted double and must return a boxed double,
                // since this cast unboxes and any other type throws InvalidCastException; the Y
                // converter follows the same rule.
                if (XMemberConverter != null)
                    valueX = (double)XMemberConverter.Convert(valueX, typeof(double), null, null);
                double valueY = getValue(o, _yMemberProperty);
                if (_yMemberConverter != null)
                    valueY = (double)_yMemberConverter.Convert(valueY, typeof(double), null, null);
                if (valueX < minX)
                    minX = valueX;
                if (valueX > maxX)
                    maxX = valueX;
                if (valueY < minY)
                    minY = valueY;
                if (valueY > maxY)
                    maxY = valueY;
            }
        }

        /// <summary>
        /// A visibility change invalidates the scene node before the base handles the change.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == Element2D.VisibilityProperty)
            {
                Refresh();
            }

            base.OnPropertyChanged(e);
        }


        #endregion

        #region Dependency Property
        /// <summary>
        /// Changing either axis only asks the parent Graph to refresh; the cached member properties
        /// stay as they are.
        /// </summary>
        public static readonly DependencyProperty XAxisProperty =
            DependencyProperty.Register("XAxis", typeof(Axis), typeof(Series),
            new PropertyMetadata(null,
                (o, e) => {
                    ((Series)o).DoAutoRefresh();
                }));

        public static readonly DependencyProperty YAxisProperty =
            DependencyProperty.Register("YAxis", typeof(Axis), typeof(Series),
            new PropertyMetadata(null,
                (o, e) => {
                    ((Series)o).DoAutoRefresh();
                }));

        /// <summary>
        /// Renaming a member rescans the first item, then sets HardRefresh, which also sets
        /// DataChanged, before asking the Graph to refresh.
        /// </summary>
        public static readonly DependencyProperty XMemberProperty =
            DependencyProperty.Register("XMember", typeof(string), typeof(Series),
            new PropertyMetadata("X",
                (o, e) => {
                    ((Series)o).updatePropertyInfos();
                    ((Series)o).HardRefresh = true;
                    ((Series)o).DoAutoRefresh();
                }));

        public static readonly DependencyProperty YMemberProperty =
            DependencyProperty.Register("YMember", typeof(string), typeof(Series),
            new PropertyMetadata("Y",
                (o, e) => {
                    ((Series)o).updatePropertyInfos();
                    ((Series)o).HardRefresh = true;
                    ((Series)o).DoAutoRefresh();
                }));

        /// <summary>
        /// The old collection is unsubscribed before the new one is subscribed, so a replaced
        /// collection no longer drives this series; a plain IEnumerable without change notification
        /// is read but not watched.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(IEnumerable), typeof(Series),
            new PropertyMetadata(null,
                (o, e) => {
                    Series series = o as Series;
                    if (e.OldValue != null && e.OldValue is INotifyCollectionChanged)
                    {
                        (e.OldValue as INotifyCollectionChanged).CollectionChanged -= series.Series_CollectionChanged;
                    }
                    if (series.Data is INotifyCollectionChanged)
                    {
                        (series.Data as INotifyCollectionChanged).CollectionChanged += series.Series_CollectionChanged;
                    }
                    series.updatePropertyInfos();
                    series.DataChanged = true;
                }));

        #endregion
       
        #region Data events

        /// <summary>
        /// Set by whoever owns Data to the lock object it uses when writing; see _dataMutex for the
        /// types that take effect.
        /// </summary>
        public object DataMutex
        {
            get { return _dataMutex; }
            set { _dataMutex = value; }
        }

        public bool DataChanged
        {
            get { return dataChanged; }
            set { dataChanged = value; }
        }

        public bool HardRefresh
        {
            get { return hardRefresh; }
            // Setting true forces DataChanged true as well; setting false leaves DataChanged
            // unchanged.
            set
            {
                hardRefresh = value;
                if (hardRefresh)
                    DataChanged = true;
            }
        }

        public IEnumerable Data
        {
            get { return (IEnumerable)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// When true, collection events still set the flags and may rescan, but do not ask the
        /// Graph to refresh.
        /// </summary>
        public bool StopCollectionChanged { get; set; }

        /// <summary>
        /// Every event marks DataChanged. Adding items while a property is unresolved rescans,
        /// which covers the first item added to an empty collection. Remove, Replace and Reset also
        /// set HardRefresh, while Add and Move do not. Example: removing one point sets HardRefresh
        /// and DataChanged, then calls DoAutoRefresh unless StopCollectionChanged is true.
        /// </summary>
        private void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DataChanged = true;
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                if (_xMemberProperty == null || _yMemberProperty == null)
                {
                    // that should never be, but...
                    updatePropertyInfos();
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Remove ||
                e.Action == NotifyCollectionChangedAction.Replace ||
                e.Action == NotifyCollectionChangedAction.Reset)
            {
                HardRefresh = true;
            }

            if (!StopCollectionChanged)
            {
                DataChanged = true;
                DoAutoRefresh();
            }
        }
        #endregion
       
        #region Automatic Refresh
        /// <summary>
        /// Invalidates only this series' scene node, unlike DoAutoRefresh, which goes through the
        /// parent Graph.
        /// </summary>
        public void Refresh()
        {
            SceneNode.InvalidateAll();
        }

        /// <summary>
        /// Does nothing until the series has a parent Graph.
        /// </summary>
        internal void DoAutoRefresh()
        {
            if( _parentGraph != null )
                _parentGraph.DoRefresh();
        }

        private void chartCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Refresh();
        }
        #endregion

    }
}
