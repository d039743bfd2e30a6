// Stand-in for the Infragistics WPF controls 18.1 (not served): the fast items source of the
// Infragistics namespace, through which charts read one column (a member path) of their items.
// Columns are read by reflection and read again whenever the items collection changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;

namespace Infragistics
{
    public enum FastItemsSourceEventAction { Remove, Insert, Replace, Change, Reset }

    public class FastItemsSourceEventArgs : EventArgs
    {
        public FastItemsSourceEventArgs(FastItemsSourceEventAction action, int position, int count)
        {
            Action = action;
            Position = position;
            Count = count;
        }
        public FastItemsSourceEventAction Action { get; }
        public int Position { get; }
        public int Count { get; }
        public string PropertyName { get; set; }
    }

    public interface IGetItemAtIndex
    {
        object GetItem(int index);
    }

    public interface IFastItemColumnPropertyName
    {
        string PropertyName { get; }
    }

    public interface IFastItemColumn<T> : IList<T>, IFastItemColumnPropertyName, IGetItemAtIndex
    {
        T Minimum { get; }
        T Maximum { get; }
    }

    public interface IFastItemsSource
    {
        int Count { get; }
        object this[int index] { get; }
        void DeregisterColumn(IFastItemColumnPropertyName column);
        event EventHandler<FastItemsSourceEventArgs> Event;
    }

    internal interface IFillableColumn : IFastItemColumnPropertyName
    {
        void Fill(IList<object> items);
    }

    internal class FastItemColumn<T> : ReadOnlyCollection<T>, IFastItemColumn<T>, IFillableColumn
    {
        private readonly Func<object, T> read;
        internal FastItemColumn(string propertyName, Func<object, T> read) : base(new List<T>())
        {
            PropertyName = propertyName;
            this.read = read;
        }
        public string PropertyName { get; }
        public T Minimum { get; private set; }
        public T Maximum { get; private set; }
        public object GetItem(int index) { return this[index]; }

        public void Fill(IList<object> items)
        {
            Items.Clear();
            Comparer<T> cmp = Comparer<T>.Default;
            bool first = true;
            foreach (object item in items)
            {
                T v = read(item);
                Items.Add(v);
                if (v is double && double.IsNaN((double)(object)v)) continue;
                if (first || cmp.Compare(v, Minimum) < 0) Minimum = v;
                if (first || cmp.Compare(v, Maximum) > 0) Maximum = v;
                first = false;
            }
        }
    }

    /// <summary>The items of a chart's data source with the columns registered on them.</summary>
    internal class FastItemsSource : IFastItemsSource, IGetItemAtIndex
    {
        private readonly IEnumerable source;
        private readonly List<object> items = new List<object>();
        private readonly List<IFillableColumn> columns = new List<IFillableColumn>();

        public FastItemsSource(IEnumerable source)
        {
            this.source = source;
            INotifyCollectionChanged notify = source as INotifyCollectionChanged;
            if (notify != null) notify.CollectionChanged += Source_CollectionChanged;
            Reload();
        }

        public int Count { get { return items.Count; } }
        public object this[int index] { get { return items[index]; } }
        public object GetItem(int index) { return items[index]; }
        public event EventHandler<FastItemsSourceEventArgs> Event;

        public IFastItemColumn<double> RegisterDoubleColumn(string memberPath)
        {
            return Register(memberPath, o => ToDouble(ReadMember(o, memberPath)));
        }

        public IFastItemColumn<DateTime> RegisterDateTimeColumn(string memberPath)
        {
            return Register(memberPath, o =>
            {
                object v = ReadMember(o, memberPath);
                return v is DateTime ? (DateTime)v : DateTime.MinValue;
            });
        }

        public IFastItemColumn<int> RegisterIntColumn(string memberPath)
        {
            return Register(memberPath, o =>
            {
                object v = ReadMember(o, memberPath);
                return v == null ? 0 : Convert.ToInt32(v);
            });
        }

        public void DeregisterColumn(IFastItemColumnPropertyName column)
        {
            columns.Remove(column as IFillableColumn);
        }

        internal void Detach()
        {
            INotifyCollectionChanged notify = source as INotifyCollectionChanged;
            if (notify != null) notify.CollectionChanged -= Source_CollectionChanged;
        }

        private FastItemColumn<T> Register<T>(string memberPath, Func<object, T> read)
        {
            FastItemColumn<T> column = new FastItemColumn<T>(memberPath, read);
            column.Fill(items);
            columns.Add(column);
            return column;
        }

        private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Reload();
            EventHandler<FastItemsSourceEventArgs> h = Event;
            if (h != null) h(this, new FastItemsSourceEventArgs(FastItemsSourceEventAction.Reset, 0, items.Count));
        }

        private void Reload()
        {
            items.Clear();
            foreach (object o in source) items.Add(o);
            foreach (IFillableColumn c in columns) c.Fill(items);
        }

        /// <summary>The value at a dotted member path of an item; null when a part is missing.</summary>
        internal static object ReadMember(object item, string memberPath)
        {
            if (item == null || string.IsNullOrEmpty(memberPath)) return null;
            object value = item;
            foreach (string part in memberPath.Split('.'))
            {
                if (value == null) return null;
                PropertyInfo p = value.GetType().GetProperty(part);
                if (p == null) return null;
                value = p.GetValue(value, null);
            }
            return value;
        }

        private static double ToDouble(object v)
        {
            if (v == null) return double.NaN;
            if (v is DateTime) return ((DateTime)v).Ticks;
            try { return Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture); }
            catch (InvalidCastException) { return double.NaN; }
            catch (FormatException) { return double.NaN; }
        }
    }
}
