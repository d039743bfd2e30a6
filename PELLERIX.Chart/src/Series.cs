/*
 * Implements the base control for one chart data series: it reads an X and a Y number from each
 * item of a bound collection by reflection, using the properties named by XMember and YMember, and
 * passes redraw requests up to its owning Graph. Changes to the axes, the member names, the data
 * or its collection notifications set the DataChanged and HardRefresh flags and in most cases call
 * DoAutoRefresh, which forwards to the parent graph. Subclasses supply Refresh, Remove and the
 * canvas mouse and key handlers, which the ChartCanvas setter wires up. updatePropertyInfos wraps
 * its read of the data in LockData and ReleaseData, which use whatever lock object DataMutex
 * holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using PELLERIX.CommonPCL;

namespace PELLERIX.Chart
{
    public abstract class Series : Control
    {
        protected Canvas chartCanvas;
        protected Graph _parentGraph;

        /// <summary>
        /// Set by updatePropertyInfos from the first data item's public instance properties. It
        /// stays null when that item has no property named XMember, and then getValue yields 0 for
        /// every item.
        /// </summary>
        protected PropertyInfo _xMemberProperty;
        protected IValueConverter _xMemberConverter;

        protected PropertyInfo _yMemberProperty;
        protected IValueConverter _yMemberConverter;


        public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register("XAxis", typeof(Axis), typeof(Series), new PropertyMetadata(null, (o, e) => (o as Series).DoAutoRefresh()));
        public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register("YAxis", typeof(Axis), typeof(Series), new PropertyMetadata(null, (o, e) => (o as Series).DoAutoRefresh()));

        /// <summary>
        /// The PropertyInfo is resolved again before the refresh request, so the refresh reads the
        /// newly named property.
        /// </summary>
        public static readonly DependencyProperty XMemberProperty = DependencyProperty.Register("XMember", typeof(string), typeof(Series), new PropertyMetadata("X", (o, e) => { (o as Series).updatePropertyInfos(); (o as Series).HardRefresh = true; (o as Series).DoAutoRefresh(); }));
        public static readonly DependencyProperty YMemberProperty = DependencyProperty.Register("YMember", typeof(string), typeof(Series), new PropertyMetadata("Y", (o, e) => { (o as Series).updatePropertyInfos(); (o as Series).HardRefresh = true; (o as Series).DoAutoRefresh(); }));

        /// <summary>
        /// Holds an optional lock object. LockData and ReleaseData act only on a Mutex, a
        /// ReaderWriterLock or an IReaderWriterLock and ignore any other object.
        /// </summary>
        public static readonly DependencyProperty DataMutexProperty = DependencyProperty.Register("DataMutex", typeof(object), typeof(Series), new PropertyMetadata(null));
        /// <summary>
        /// Moves the collection-change subscription from the old collection to the new one, so a
        /// replaced collection no longer notifies this series. It then resolves the member
        /// properties again and sets HardRefresh, but unlike the member callbacks it does not call
        /// DoAutoRefresh.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(IEnumerable), typeof(Series), new PropertyMetadata(null, (o, e) =>
        {
            var series = o as Series;

            if ((e.OldValue != null) && (e.OldValue is INotifyCollectionChanged))
                (e.OldValue as INotifyCollectionChanged).CollectionChanged -= series.Series_CollectionChanged;

            if (series.Data is INotifyCollectionChanged)
                (series.Data as INotifyCollectionChanged).CollectionChanged += series.Series_CollectionChanged;

            series.updatePropertyInfos();
            series.HardRefresh = true;
        }));

        static Series()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Series), new FrameworkPropertyMetadata(typeof(Series)));
        }

        public Series()
        {
            StopCollectionChanged = false;
        }


        [System.ComponentModel.Category("Chart")]
        public Axis XAxis
        {
            get { return (Axis)GetValue(XAxisProperty); }
            set { SetValue(XAxisProperty, value); }
        }

        [System.ComponentModel.Category("Chart")]
        public Axis YAxis
        {
            get { return (Axis)GetValue(YAxisProperty); }
            set { SetValue(YAxisProperty, value); }
        }

        public object DataMutex { get { return GetValue(DataMutexProperty); } set { SetValue(DataMutexProperty, value); } }

        /// <summary>
        /// Starts true and is set again by HardRefresh and by every collection notification.
        /// </summary>
        private bool dataChanged = true;
        public bool DataChanged
        {
            get { return dataChanged; }
            set { dataChanged = value; }
        }

        protected bool hardRefresh = true;
        /// <summary>
        /// Setting HardRefresh to true also sets DataChanged, so a hard refresh always counts as
        /// changed data; setting it to false leaves DataChanged as it is.
        /// </summary>
        public bool HardRefresh { get { return hardRefresh; } set { hardRefresh = value; if (hardRefresh) DataChanged = true; } }

        /// <summary>
        /// Blocks until the lock is held: WaitOne with no timeout for a Mutex, or a reader lock
        /// with timeout -1 (wait forever) for the two reader-writer types. Each call must be paired
        /// with ReleaseData on the same thread, because a Mutex and a ReaderWriterLock reader lock
        /// belong to the thread that acquired them.
        /// </summary>
        protected void LockData()
        {
            if (DataMutex == null)
                return;

            if (DataMutex is Mutex)
            {
                ((Mutex)DataMutex).WaitOne();
                return;
            }

            if (DataMutex is ReaderWriterLock)
            {
                ((ReaderWriterLock)DataMutex).AcquireReaderLock(-1);
                return;
            }

            if (DataMutex is IReaderWriterLock)
            {
                ((IReaderWriterLock)DataMutex).AcquireReaderLock(-1);
                return;
            }

        }
        /// <summary>
        /// Checks the types in the same order as LockData, so the same DataMutex object takes the
        /// matching branch; null or any other object does nothing.
        /// </summary>
        protected void ReleaseData()
        {
            if (DataMutex == null)
                return;

            if (DataMutex is Mutex)
            {
                ((Mutex)DataMutex).ReleaseMutex();
                return;
            }

            if (DataMutex is ReaderWriterLock)
            {
                ((ReaderWriterLock)DataMutex).ReleaseReaderLock();
                return;
            }

            if (DataMutex is IReaderWriterLock)
            {
                ((IReaderWriterLock)DataMutex).ReleaseReaderLock();
                return;
            }
        }

        /// <summary>
        /// Only the first item of Data is inspected, so all items are taken to share its type's
        /// properties. Example: with XMember "Time" and YMember "Value", an item type with public
        /// properties Time and Value fills both fields; if both names are the same, only the X
        /// field is set because of the else.
        /// </summary>
        protected virtual void updatePropertyInfos()
        {
            if (Data == null)
                return;

            LockData();
            try
            {

            IEnumerator enm = Data.GetEnumerator();
            // Cleared before the lookup so an empty collection or an unknown name leaves them null
            // instead of keeping an earlier item type's property. When Data is null the method
            // returns before this point and earlier values stay.
            _xMemberProperty = null;
            _yMemberProperty = null;

            if (enm.MoveNext())
            {
                PropertyInfo[] pis = enm.Current.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo pi in pis)
                {
                    if (pi.Name == XMember) _xMemberProperty = pi; else if (pi.Name == YMember) _yMemberProperty = pi;
                }
            }
            }
            finally
            {
                ReleaseData();
            }
        }

        /// <summary>
        /// Reads prop from o by reflection and converts the result with Helper.CastValueToDouble. A
        /// null property, a null item, or any exception during the read or the conversion gives 0,
        /// and the exception is written to the trace output.
        /// </summary>
        protected double getValue(object o, PropertyInfo prop)
        {
            if (prop == null) return 0;
            if (o == null) return 0;

            try
            {
                object aux = prop.GetValue(o, null);

                return Helper.CastValueToDouble(aux);

            }
            catch (Exception E)
            {
                System.Diagnostics.Trace.WriteLine("Series::getValue() -> " + E.Message + "\r\n" + E.StackTrace);
            }

            return 0;
        }

        /// <summary>
        /// Scans all items without taking the data lock. With empty or null data the results stay at
        /// the start values, for example minX = double.MaxValue and maxX = double.MinValue, so callers
        /// must check that min is not above max.
        /// </summary>
        public void GetMinMax(out double minX, out double maxX, out double minY, out double maxY)
        {
            minX = double.MaxValue;
            maxX = double.MinValue;
            minY = double.MaxValue;
            maxY = double.MinValue;
            if (Data == null) return;

            foreach (object o in Data)
            {
                // A converter receives the already converted double, and its result is unboxed
                // straight to double, so it must return a boxed double or the cast throws.
                double x = getValue(o, _xMemberProperty);
                if (XMemberConverter != null)
                    x = (double)XMemberConverter.Convert(x, typeof(double), null, null);
                double y = getValue(o, _yMemberProperty);
                if (_yMemberConverter != null)
                    y = (double)_yMemberConverter.Convert(y, typeof(double), null, null);

                // Each item updates the four bounds on its own. For example, points (1,5) and
                // (3,2) give minX 1, maxX 3, minY 2 and maxY 5.
                if (x < minX) minX = x;
                if (x > maxX) maxX = x;
                if (y < minY) minY = y;
                if (y > maxY) maxY = y;

            }
        }


        public Canvas ChartCanvas
        {
            get
            {
                return chartCanvas;
            }
            set
            {
                // Every handler is detached from the previous canvas before the new one is
                // attached. A series moved between canvases then no longer reacts to the old one,
                // and setting the same canvas twice does not subscribe any handler twice.
                if (chartCanvas != null)
                {
                    chartCanvas.SizeChanged -= chartCanvas_SizeChanged;
                    chartCanvas.MouseLeftButtonDown -= chartCanvas_MouseLeftButtonDown;
                    chartCanvas.MouseLeftButtonUp -= chartCanvas_MouseLeftButtonUp;
                    chartCanvas.MouseMove -= chartCanvas_MouseMove;
                    chartCanvas.PreviewMouseMove -= chartCanvas_PreviewMouseMove;
                    chartCanvas.MouseLeave -= chartCanvas_MouseLeave;
                    chartCanvas.PreviewKeyUp -= chartCanvas_KeyUp;
                    chartCanvas.PreviewKeyDown -= chartCanvas_KeyDown;
                }

                chartCanvas = value;

                if (value != null)
                {
                    chartCanvas.SizeChanged += chartCanvas_SizeChanged;
                    chartCanvas.MouseLeftButtonDown += chartCanvas_MouseLeftButtonDown;
                    chartCanvas.MouseLeftButtonUp += chartCanvas_MouseLeftButtonUp;
                    chartCanvas.MouseMove += chartCanvas_MouseMove;
                    chartCanvas.PreviewMouseMove += chartCanvas_PreviewMouseMove;
                    chartCanvas.MouseLeave += chartCanvas_MouseLeave;
                    chartCanvas.PreviewKeyUp += chartCanvas_KeyUp;
                    chartCanvas.PreviewKeyDown += chartCanvas_KeyDown;
                }
            }
        }
        internal Graph ParentGraph { get { return _parentGraph; } set { _parentGraph = value; } }

        [System.ComponentModel.Category("Chart")]
        public string XMember { get { return (string)GetValue(XMemberProperty); } set { SetValue(XMemberProperty, value); } }

        [System.ComponentModel.Category("Chart")]
        public IValueConverter XMemberConverter { get { return _xMemberConverter; } set { _xMemberConverter = value; } }

        [System.ComponentModel.Category("Chart")]
        public string YMember { get { return (string)GetValue(YMemberProperty); } set { SetValue(YMemberProperty, value); } }

        [System.ComponentModel.Category("Chart")]
        public IValueConverter YMemberConverter { get { return _yMemberConverter; } set { _yMemberConverter = value; } }

        [System.ComponentModel.Category("Chart")]
        public System.Collections.IEnumerable Data { get { return (System.Collections.IEnumerable)GetValue(DataProperty); } set { SetValue(DataProperty, value); } }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // A Visibility change calls Refresh directly, not through the graph's DoAutoRefresh.
            if (e.Property == UIElement.VisibilityProperty)
                Refresh();

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// When true, collection notifications still mark the data as changed and may set
        /// HardRefresh, but they do not ask the graph to refresh.
        /// </summary>
        public bool StopCollectionChanged { get; set; }
        void Series_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DataChanged = true;
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                // This handles a series whose collection was empty when Data was set: the first
                // added item is then inspected to resolve the properties.
                if ((_xMemberProperty == null) || (_yMemberProperty == null))
                    updatePropertyInfos();
            }

            // These actions set HardRefresh, while Add and Move only set DataChanged.
            if ((e.Action == NotifyCollectionChangedAction.Remove) || (e.Action == NotifyCollectionChangedAction.Replace) || (e.Action == NotifyCollectionChangedAction.Reset))
            {
                HardRefresh = true;
            }

            if (!StopCollectionChanged)
            {
                DataChanged = true;
                DoAutoRefresh();
            }
        }

        internal void DoAutoRefresh()
        {
            // Does nothing without a parent graph, so changes made before the series joins a graph
            // produce no refresh request.
            if (_parentGraph != null)
                _parentGraph.DoAutoRefresh();

        }

        public abstract void Remove();
        public abstract void Refresh();

        protected abstract void chartCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e);

        protected abstract void chartCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e);

        protected abstract void chartCanvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e);

        protected abstract void chartCanvas_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e);

        private void chartCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizing the canvas redraws this series directly through Refresh.
            Refresh();
        }

        protected abstract void chartCanvas_MouseLeave(object sender, MouseEventArgs e);

        protected abstract void chartCanvas_KeyUp(object sender, System.Windows.Input.KeyEventArgs e);

        protected abstract void chartCanvas_KeyDown(object sender, System.Windows.Input.KeyEventArgs e);

    }
}
