// Stand-in for the Infragistics WPF controls 18.1 (not served): XamDataGrid of
// Infragistics.Windows.DataPresenter. It holds its data source, field layouts, records and
// selection, raises the events the program subscribes to, and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter.Events;

namespace Infragistics.Windows.DataPresenter
{
    [Flags]
    public enum CustomizationType
    {
        None = 0,
        FieldExtent = 1,
        FieldPosition = 2,
        GroupingAndSorting = 4,
        RecordFilters = 8,
        Summaries = 16,
        All = FieldExtent | FieldPosition | GroupingAndSorting | RecordFilters | Summaries
    }

    public enum SummaryPosition { Default, Left, Center, Right, UseSummaryPositionField }

    /// <summary>How a summary is computed over a field's values.</summary>
    public class SummaryCalculator
    {
        private SummaryCalculator() { }
        public static SummaryCalculator Sum { get; } = new SummaryCalculator();
        public static SummaryCalculator Count { get; } = new SummaryCalculator();
    }

    public class SummaryDefinition : DependencyObject
    {
        public string SourceFieldName { get; set; }
        public SummaryCalculator Calculator { get; set; }
        public string StringFormat { get; set; }
        public IFormatProvider StringFormatProvider { get; set; }
        public SummaryPosition Position { get; set; }
        public string PositionFieldName { get; set; }
    }

    public class SummaryDefinitionCollection : ObservableCollection<SummaryDefinition> { }

    public class FieldSortDescription
    {
        public FieldSortDescription() { }
        public FieldSortDescription(string fieldName, ListSortDirection direction, bool isGroupBy)
        {
            FieldName = fieldName;
            Direction = direction;
            IsGroupBy = isGroupBy;
        }
        public string FieldName { get; set; }
        public ListSortDirection Direction { get; set; }
        public bool IsGroupBy { get; set; }
    }

    public class FieldSortDescriptionCollection : ObservableCollection<FieldSortDescription>
    {
        public bool Contains(string fieldName) { return this[fieldName] != null; }
        public FieldSortDescription this[string fieldName]
        {
            get { return this.FirstOrDefault(d => d.FieldName == fieldName); }
        }
    }

    public class FieldSettings : DependencyObject
    {
        public bool? AllowEdit { get; set; }
    }

    public class FieldLayoutSettings : DependencyObject
    {
        public bool? AutoGenerateFields { get; set; }
    }

    /// <summary>A column. Not a FrameworkElement, so XAML may give it both x:Name and Name.</summary>
    public class Field : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register(
            "Visibility", typeof(Visibility), typeof(Field), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(object), typeof(Field), new PropertyMetadata(null));

        public string Name { get; set; }
        public object Label { get { return GetValue(LabelProperty); } set { SetValue(LabelProperty, value); } }
        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Width { get; set; } = double.NaN;
        /// <summary>Unbound fields take no value from the data item.</summary>
        internal virtual bool IsBound { get { return true; } }
    }

    public class UnboundField : Field
    {
        internal override bool IsBound { get { return false; } }
    }

    public class FieldCollection : ObservableCollection<Field>
    {
        public Field this[string name] { get { return this.FirstOrDefault(f => f.Name == name); } }
    }

    public class FieldLayout : DependencyObject
    {
        public FieldLayout()
        {
            Fields = new FieldCollection();
            SortedFields = new FieldSortDescriptionCollection();
            SummaryDefinitions = new SummaryDefinitionCollection();
        }
        public FieldCollection Fields { get; }
        public FieldSortDescriptionCollection SortedFields { get; }
        public SummaryDefinitionCollection SummaryDefinitions { get; }
        internal bool IsInitialized { get; set; }
    }

    public class FieldLayoutCollection : ObservableCollection<FieldLayout> { }

    public abstract class Record : INotifyPropertyChanged
    {
        private bool isSelected;
        private bool isExpanded;
        internal DataPresenterBase Owner { get; set; }
        public FieldLayout FieldLayout { get; internal set; }
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged("IsSelected");
                if (Owner != null) Owner.OnRecordSelectionChanged(this, value);
            }
        }
        public bool IsExpanded
        {
            get { return isExpanded; }
            set { if (isExpanded != value) { isExpanded = value; OnPropertyChanged("IsExpanded"); } }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(name));
        }
    }

    public class DataRecord : Record
    {
        internal DataRecord(object dataItem, FieldLayout layout)
        {
            DataItem = dataItem;
            FieldLayout = layout;
            Cells = new CellCollection(this);
        }
        public object DataItem { get; }
        public CellCollection Cells { get; }

        /// <summary>Reads the bound field's value from the data item again.</summary>
        public void RefreshCellValue(Field field)
        {
            Cell cell = Cells[field];
            if (cell != null) cell.ReadFromDataItem();
        }
    }

    public class GroupByRecord : Record
    {
        public Field GroupByField { get; internal set; }
    }

    public class Cell : INotifyPropertyChanged
    {
        private object value;
        private bool isSelected;
        internal Cell(DataRecord record, Field field)
        {
            Record = record;
            Field = field;
            ReadFromDataItem();
        }
        public DataRecord Record { get; }
        public Field Field { get; }
        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                if (Field.IsBound && Record.DataItem != null && Field.Name != null)
                {
                    PropertyInfo p = Record.DataItem.GetType().GetProperty(Field.Name);
                    if (p != null && p.CanWrite)
                    {
                        try { p.SetValue(Record.DataItem, value, null); } catch (ArgumentException) { }
                    }
                }
                OnPropertyChanged("Value");
            }
        }
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged("IsSelected");
                if (Record.Owner != null) Record.Owner.OnCellSelectionChanged(this, value);
            }
        }
        internal void ReadFromDataItem()
        {
            if (!Field.IsBound || Record.DataItem == null || Field.Name == null) return;
            PropertyInfo p = Record.DataItem.GetType().GetProperty(Field.Name);
            if (p != null && p.CanRead && p.GetIndexParameters().Length == 0)
            {
                value = p.GetValue(Record.DataItem, null);
                OnPropertyChanged("Value");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(name));
        }
    }

    public class CellCollection : IEnumerable<Cell>
    {
        private readonly DataRecord record;
        private readonly Dictionary<Field, Cell> cells = new Dictionary<Field, Cell>();
        internal CellCollection(DataRecord record) { this.record = record; }
        public Cell this[string fieldName]
        {
            get
            {
                Field f = record.FieldLayout == null ? null : record.FieldLayout.Fields[fieldName];
                return f == null ? null : this[f];
            }
        }
        public Cell this[Field field]
        {
            get
            {
                if (field == null) return null;
                Cell c;
                if (!cells.TryGetValue(field, out c))
                {
                    c = new Cell(record, field);
                    cells.Add(field, c);
                }
                return c;
            }
        }
        internal IEnumerable<Cell> Created { get { return cells.Values; } }
        public IEnumerator<Cell> GetEnumerator()
        {
            if (record.FieldLayout == null) yield break;
            foreach (Field f in record.FieldLayout.Fields.ToList()) yield return this[f];
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class RecordCollection : ReadOnlyObservableCollection<Record>
    {
        internal RecordCollection(ObservableCollection<Record> list) : base(list) { }
    }

    public class SelectedRecordCollection : ObservableCollection<Record> { }
    public class SelectedCellCollection : ObservableCollection<Cell> { }

    public class SelectedItemHolder
    {
        internal SelectedItemHolder()
        {
            Records = new SelectedRecordCollection();
            Cells = new SelectedCellCollection();
        }
        public SelectedRecordCollection Records { get; }
        public SelectedCellCollection Cells { get; }
    }

    /// <summary>The element that shows one record; the program styles it and reads its Record.</summary>
    public class RecordPresenter : Control
    {
        public Record Record { get; set; }
    }

    public class DataRecordPresenter : RecordPresenter { }

    /// <summary>
    /// The grid's data handling: a data source gives records (one per item) in the first field
    /// layout, which is generated from the item's public properties when none was given and
    /// fields are not switched off. FieldLayoutInitialized is raised once per layout, then
    /// InitializeRecord once per record.
    /// </summary>
    public abstract class DataPresenterBase : Control
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(IEnumerable), typeof(DataPresenterBase),
            new PropertyMetadata(null, (d, e) => ((DataPresenterBase)d).OnDataSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));

        private readonly ObservableCollection<Record> records = new ObservableCollection<Record>();
        private Record activeRecord;
        private bool selectionSync;

        protected DataPresenterBase()
        {
            FieldLayouts = new FieldLayoutCollection();
            Records = new RecordCollection(records);
            SelectedItems = new SelectedItemHolder();
            SelectedItems.Records.CollectionChanged += SelectedRecords_CollectionChanged;
            SelectedItems.Cells.CollectionChanged += SelectedCells_CollectionChanged;
        }

        public IEnumerable DataSource { get { return (IEnumerable)GetValue(DataSourceProperty); } set { SetValue(DataSourceProperty, value); } }
        public FieldLayoutCollection FieldLayouts { get; }
        public FieldLayoutSettings FieldLayoutSettings { get; set; }
        public FieldSettings FieldSettings { get; set; }
        public RecordCollection Records { get; }
        public SelectedItemHolder SelectedItems { get; }
        public Record ActiveRecord
        {
            get { return activeRecord; }
            set { activeRecord = value; }
        }
        public Cell ActiveCell
        {
            get { return activeCell; }
            set { activeCell = value; if (value != null) activeRecord = value.Record; }
        }
        private Cell activeCell;

        public event EventHandler<FieldLayoutInitializedEventArgs> FieldLayoutInitialized;
        public event EventHandler<InitializeRecordEventArgs> InitializeRecord;
        public event EventHandler<SelectedItemsChangedEventArgs> SelectedItemsChanged;
        public event EventHandler<RecordsDeletingEventArgs> RecordsDeleting;
        public event EventHandler<RecordsDeletedEventArgs> RecordsDeleted;

        public void BringRecordIntoView(Record record) { }

        /// <summary>The Delete key deletes the selected records, asking RecordsDeleting first.</summary>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key != System.Windows.Input.Key.Delete || e.Handled) return;
            List<DataRecord> toDelete = SelectedItems.Records.OfType<DataRecord>().ToList();
            if (toDelete.Count == 0) return;
            RecordsDeletingEventArgs args = new RecordsDeletingEventArgs(toDelete.Cast<Record>().ToList());
            EventHandler<RecordsDeletingEventArgs> deleting = RecordsDeleting;
            if (deleting != null) deleting(this, args);
            if (args.Cancel) return;
            IList list = DataSource as IList;
            foreach (DataRecord r in toDelete)
            {
                SelectedItems.Records.Remove(r);
                records.Remove(r);
                if (list != null && !list.IsReadOnly && !list.IsFixedSize) list.Remove(r.DataItem);
            }
            EventHandler<RecordsDeletedEventArgs> deleted = RecordsDeleted;
            if (deleted != null) deleted(this, new RecordsDeletedEventArgs());
        }

        /// <summary>Field visibility and width, one "name|visibility|width" line per field.</summary>
        public string SaveCustomizations() { return SaveCustomizations(false); }

        public string SaveCustomizations(bool includeAll)
        {
            StringBuilder sb = new StringBuilder();
            foreach (FieldLayout fl in FieldLayouts)
                foreach (Field f in fl.Fields)
                    sb.Append(f.Name).Append('|').Append(f.Visibility).Append('|')
                      .Append(f.Width.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append('\n');
            return sb.ToString();
        }

        public void LoadCustomizations(string customizations) { LoadCustomizations(customizations, CustomizationType.All); }

        public void LoadCustomizations(string customizations, CustomizationType type)
        {
            pendingCustomizations = customizations;
            pendingCustomizationType = type;
            ApplyCustomizations();
        }

        private string pendingCustomizations;
        private CustomizationType pendingCustomizationType;

        private void ApplyCustomizations()
        {
            if (string.IsNullOrEmpty(pendingCustomizations)) return;
            foreach (string line in pendingCustomizations.Split('\n'))
            {
                string[] parts = line.Split('|');
                if (parts.Length != 3) continue;
                foreach (FieldLayout fl in FieldLayouts)
                {
                    Field f = fl.Fields[parts[0]];
                    if (f == null) continue;
                    Visibility v;
                    if ((pendingCustomizationType & CustomizationType.FieldPosition) != 0 && Enum.TryParse(parts[1], out v))
                        f.Visibility = v;
                    double w;
                    if ((pendingCustomizationType & CustomizationType.FieldExtent) != 0 &&
                        double.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out w))
                        f.Width = w;
                }
            }
        }

        private void OnDataSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            System.Collections.Specialized.INotifyCollectionChanged oldNotify = oldValue as System.Collections.Specialized.INotifyCollectionChanged;
            if (oldNotify != null) oldNotify.CollectionChanged -= DataSource_CollectionChanged;
            System.Collections.Specialized.INotifyCollectionChanged newNotify = newValue as System.Collections.Specialized.INotifyCollectionChanged;
            if (newNotify != null) newNotify.CollectionChanged += DataSource_CollectionChanged;
            RebuildRecords();
        }

        private void DataSource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RebuildRecords();
        }

        private void RebuildRecords()
        {
            selectionSync = true;
            SelectedItems.Records.Clear();
            SelectedItems.Cells.Clear();
            selectionSync = false;
            records.Clear();
            activeRecord = null;
            activeCell = null;
            IEnumerable source = DataSource;
            if (source == null) return;
            foreach (object item in source)
            {
                FieldLayout layout = LayoutFor(item);
                DataRecord r = new DataRecord(item, layout) { Owner = this };
                records.Add(r);
                EventHandler<InitializeRecordEventArgs> h = InitializeRecord;
                if (h != null) h(this, new InitializeRecordEventArgs(r));
            }
        }

        private FieldLayout LayoutFor(object item)
        {
            FieldLayout layout = FieldLayouts.Count > 0 ? FieldLayouts[0] : null;
            if (layout == null)
            {
                layout = new FieldLayout();
                bool autoGenerate = FieldLayoutSettings == null || FieldLayoutSettings.AutoGenerateFields != false;
                if (autoGenerate && item != null)
                {
                    foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(item))
                        if (p.IsBrowsable) layout.Fields.Add(new Field { Name = p.Name, Label = p.Name });
                }
                FieldLayouts.Add(layout);
            }
            if (!layout.IsInitialized)
            {
                layout.IsInitialized = true;
                EventHandler<FieldLayoutInitializedEventArgs> h = FieldLayoutInitialized;
                if (h != null) h(this, new FieldLayoutInitializedEventArgs(layout));
                ApplyCustomizations();
            }
            return layout;
        }

        internal void OnRecordSelectionChanged(Record record, bool selected)
        {
            if (selectionSync) return;
            if (selected && !SelectedItems.Records.Contains(record)) SelectedItems.Records.Add(record);
            else if (!selected) SelectedItems.Records.Remove(record);
        }

        internal void OnCellSelectionChanged(Cell cell, bool selected)
        {
            if (selectionSync) return;
            if (selected && !SelectedItems.Cells.Contains(cell)) SelectedItems.Cells.Add(cell);
            else if (!selected) SelectedItems.Cells.Remove(cell);
        }

        private void SelectedRecords_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SyncSelection();
        }

        private void SelectedCells_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SyncSelection();
        }

        /// <summary>Keeps each record's and cell's IsSelected in step with the selection lists.</summary>
        private void SyncSelection()
        {
            if (selectionSync) return;
            selectionSync = true;
            foreach (Record r in records) r.IsSelected = SelectedItems.Records.Contains(r);
            foreach (DataRecord r in records.OfType<DataRecord>())
                foreach (Cell c in r.Cells.Created) c.IsSelected = SelectedItems.Cells.Contains(c);
            selectionSync = false;
            EventHandler<SelectedItemsChangedEventArgs> h = SelectedItemsChanged;
            if (h != null) h(this, new SelectedItemsChangedEventArgs());
        }
    }

    public class XamDataGrid : DataPresenterBase { }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    public class FieldLayoutInitializedEventArgs : EventArgs
    {
        public FieldLayoutInitializedEventArgs(FieldLayout fieldLayout) { FieldLayout = fieldLayout; }
        public FieldLayout FieldLayout { get; }
    }

    public class InitializeRecordEventArgs : EventArgs
    {
        public InitializeRecordEventArgs(Record record) { Record = record; }
        public Record Record { get; }
    }

    public class SelectedItemsChangedEventArgs : EventArgs { }

    public class RecordsDeletingEventArgs : CancelEventArgs
    {
        public RecordsDeletingEventArgs(IList<Record> records) { Records = new System.Collections.ObjectModel.ReadOnlyCollection<Record>(records); }
        public System.Collections.ObjectModel.ReadOnlyCollection<Record> Records { get; }
    }

    public class RecordsDeletedEventArgs : EventArgs { }
}
