// Stand-in for the Infragistics WPF controls 18.1 (not served): XamDataTree of
// Infragistics.Controls.Menus. It builds its nodes from ItemsSource (children through the
// NodeLayouts whose Key names a collection property of the item), keeps expansion, check and
// selection state, raises the events the program subscribes to, and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Infragistics.DragDrop;

namespace Infragistics.Controls.Menus
{
    public class CheckBoxSettings : DependencyObject
    {
        public static readonly DependencyProperty CheckBoxVisibilityProperty = DependencyProperty.Register(
            "CheckBoxVisibility", typeof(Visibility), typeof(CheckBoxSettings), new PropertyMetadata(Visibility.Collapsed));
        public Visibility CheckBoxVisibility { get { return (Visibility)GetValue(CheckBoxVisibilityProperty); } set { SetValue(CheckBoxVisibilityProperty, value); } }
    }

    public class NodeLayout : DependencyObject
    {
        public string Key { get; set; }
        public string TargetTypeName { get; set; }
        public string DisplayMemberPath { get; set; }
        public string CheckBoxMemberPath { get; set; }
        /// <summary>
        /// This stub stores DisplayMemberPath, CheckBoxMemberPath and IsExpandedMemberPath but
        /// never reads them, so a node's expansion and check state do not follow its data item; the
        /// real control binds these paths to the item's properties.
        /// </summary>
        public string IsExpandedMemberPath { get; set; }

        internal bool Matches(object data)
        {
            if (data == null || string.IsNullOrEmpty(TargetTypeName)) return true;
            Type t = data.GetType();
            return t.Name == TargetTypeName || t.FullName == TargetTypeName;
        }
    }

    public class NodeLayoutCollection : ObservableCollection<NodeLayout> { }

    /// <summary>The node list a node belongs to; ParentNode is null at the root.</summary>
    public class XamDataTreeNodesManager
    {
        internal XamDataTreeNodesManager(XamDataTreeNode parentNode) { ParentNode = parentNode; }
        public XamDataTreeNode ParentNode { get; }
    }

    public class XamDataTreeNodesCollection : ReadOnlyObservableCollection<XamDataTreeNode>
    {
        internal XamDataTreeNodesCollection(ObservableCollection<XamDataTreeNode> list) : base(list) { }
    }

    public class XamDataTreeNode : INotifyPropertyChanged
    {
        private readonly ObservableCollection<XamDataTreeNode> nodes = new ObservableCollection<XamDataTreeNode>();
        private bool isExpanded;
        private bool isSelected;

        internal XamDataTreeNode(XamDataTree tree, object data, XamDataTreeNodesManager manager, NodeLayout layout)
        {
            Tree = tree;
            Data = data;
            Manager = manager;
            NodeLayout = layout;
            Nodes = new XamDataTreeNodesCollection(nodes);
        }

        internal XamDataTree Tree { get; }
        internal ObservableCollection<XamDataTreeNode> ChildList { get { return nodes; } }
        public object Data { get; }
        public XamDataTreeNodesManager Manager { get; }
        internal NodeLayout NodeLayout { get; }
        public XamDataTreeNodesCollection Nodes { get; }
        /// <summary>
        /// Nothing in this stub sets IsMouseOver, so it stays false; in the real control it reports
        /// whether the mouse is over the node.
        /// </summary>
        public bool IsMouseOver { get; internal set; }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { if (isExpanded != value) { isExpanded = value; OnPropertyChanged("IsExpanded"); } }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged("IsSelected");
                Tree.OnNodeSelectionChanged(this, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>The element that shows one node, as a drag-and-drop target names it.</summary>
    public class XamDataTreeNodeControl : Control
    {
        public XamDataTreeNode Node { get; set; }
    }

    internal class SelectedNodesCollection : ObservableCollection<XamDataTreeNode> { }

    public class InitializeNodeEventArgs : EventArgs
    {
        public InitializeNodeEventArgs(XamDataTreeNode node) { Node = node; }
        public XamDataTreeNode Node { get; }
    }

    public class NodeSelectionEventArgs : EventArgs
    {
        public ReadOnlyCollection<XamDataTreeNode> CurrentSelectedNodes { get; internal set; }
    }

    public class TreeDropEventArgs : EventArgs
    {
        public DropEventArgs DragDropEventArgs { get; internal set; }
        public bool Handled { get; set; }
    }

    public class XamDataTree : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(XamDataTree),
            new PropertyMetadata(null, (d, e) => ((XamDataTree)d).OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));
        public static readonly DependencyProperty CheckBoxSettingsProperty = DependencyProperty.Register(
            "CheckBoxSettings", typeof(CheckBoxSettings), typeof(XamDataTree), new PropertyMetadata(null));
        public static readonly DependencyProperty ActiveNodeProperty = DependencyProperty.Register(
            "ActiveNode", typeof(XamDataTreeNode), typeof(XamDataTree), new PropertyMetadata(null));

        private readonly ObservableCollection<XamDataTreeNode> nodes = new ObservableCollection<XamDataTreeNode>();
        private readonly SelectedNodesCollection selectedNodes = new SelectedNodesCollection();

        public XamDataTree()
        {
            Nodes = new XamDataTreeNodesCollection(nodes);
            GlobalNodeLayouts = new NodeLayoutCollection();
            CheckBoxSettings = new CheckBoxSettings();
        }

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public CheckBoxSettings CheckBoxSettings { get { return (CheckBoxSettings)GetValue(CheckBoxSettingsProperty); } set { SetValue(CheckBoxSettingsProperty, value); } }
        public XamDataTreeNode ActiveNode { get { return (XamDataTreeNode)GetValue(ActiveNodeProperty); } set { SetValue(ActiveNodeProperty, value); } }
        public NodeLayoutCollection GlobalNodeLayouts { get; }
        public XamDataTreeNodesCollection Nodes { get; }

        public event EventHandler<InitializeNodeEventArgs> InitializeNode;
        public event EventHandler<NodeSelectionEventArgs> SelectedNodesCollectionChanged;

        /// <summary>
        /// This stub's body is empty and nothing scrolls; the real control scrolls the tree until
        /// the node is shown.
        /// </summary>
        public void ScrollNodeIntoView(XamDataTreeNode node) { }

        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            INotifyCollectionChanged oldNotify = oldValue as INotifyCollectionChanged;
            if (oldNotify != null) oldNotify.CollectionChanged -= ItemsSource_CollectionChanged;
            INotifyCollectionChanged newNotify = newValue as INotifyCollectionChanged;
            if (newNotify != null) newNotify.CollectionChanged += ItemsSource_CollectionChanged;
            Rebuild();
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the root collection rebuilds the whole tree here, so each node is a
            // new object and expansion is lost, and changes inside child collections are not
            // watched at all; the real control adds and removes only the nodes that changed.
            Rebuild();
        }

        private void Rebuild()
        {
            bool hadSelection = selectedNodes.Count > 0;
            selectedNodes.Clear();
            nodes.Clear();
            ActiveNode = null;
            if (ItemsSource != null)
                AddNodes(nodes, ItemsSource, new XamDataTreeNodesManager(null));
            if (hadSelection) RaiseSelectionChanged();
        }

        private void AddNodes(ObservableCollection<XamDataTreeNode> target, IEnumerable items, XamDataTreeNodesManager manager)
        {
            foreach (object item in items)
            {
                NodeLayout layout = GlobalNodeLayouts.FirstOrDefault(l => l.Matches(item));
                XamDataTreeNode node = new XamDataTreeNode(this, item, manager, layout);
                target.Add(node);
                EventHandler<InitializeNodeEventArgs> h = InitializeNode;
                if (h != null) h(this, new InitializeNodeEventArgs(node));
                IEnumerable children = ChildrenOf(item);
                if (children != null)
                    AddNodes(node.ChildList, children, new XamDataTreeNodesManager(node));
            }
        }

        /// <summary>A node layout's Key names the item's property that holds its child items.</summary>
        private IEnumerable ChildrenOf(object item)
        {
            if (item == null) return null;
            // This stub takes the first layout whose Key names a collection property of the item
            // and ignores TargetTypeName while doing so; the real control picks a layout by the
            // item's type and level.
            foreach (NodeLayout layout in GlobalNodeLayouts)
            {
                if (string.IsNullOrEmpty(layout.Key)) continue;
                PropertyInfo p = item.GetType().GetProperty(layout.Key);
                if (p != null && typeof(IEnumerable).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(string))
                    return p.GetValue(item, null) as IEnumerable;
            }
            return null;
        }

        internal void OnNodeSelectionChanged(XamDataTreeNode node, bool selected)
        {
            if (selected)
            {
                if (selectedNodes.Contains(node)) return;
                selectedNodes.Add(node);
                ActiveNode = node;
            }
            else if (!selectedNodes.Remove(node)) return;
            RaiseSelectionChanged();
        }

        private void RaiseSelectionChanged()
        {
            EventHandler<NodeSelectionEventArgs> h = SelectedNodesCollectionChanged;
            if (h != null)
                h(this, new NodeSelectionEventArgs
                {
                    CurrentSelectedNodes = new ReadOnlyCollection<XamDataTreeNode>(selectedNodes.ToList())
                });
        }
    }
}
