// Stand-in for the Infragistics WPF controls 18.1 (not served): the drag-and-drop framework of
// Infragistics.DragDrop. An element given a DragSource can be dragged with the left mouse button
// onto elements given a DropTarget; DragStart, DragOver, Drop and DragCancel are raised on the
// DragSource as the real framework does. No drag indicator is drawn.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Infragistics.DragDrop
{
    public enum OperationType { Move, Copy, DropNotAllowed }

    public class DragDropEventArgs : EventArgs
    {
        internal DragDropEventArgs(UIElement dragSource, UIElement dropTarget, object data, MouseEventArgs mouse)
        {
            DragSource = dragSource;
            DropTarget = dropTarget;
            Data = data;
            this.mouse = mouse;
        }
        private readonly MouseEventArgs mouse;
        public UIElement DragSource { get; }
        public UIElement DropTarget { get; }
        public object Data { get; }
        public Point GetPosition(IInputElement relativeTo) { return mouse != null ? mouse.GetPosition(relativeTo) : Mouse.GetPosition(relativeTo); }
    }

    public class DragDropStartEventArgs : DragDropEventArgs
    {
        internal DragDropStartEventArgs(UIElement dragSource, object data, MouseEventArgs mouse) : base(dragSource, null, data, mouse) { }
        public bool Cancel { get; set; }
    }

    public class DragDropMoveEventArgs : DragDropEventArgs
    {
        internal DragDropMoveEventArgs(UIElement dragSource, UIElement dropTarget, object data, MouseEventArgs mouse, OperationType operationType)
            : base(dragSource, dropTarget, data, mouse)
        {
            OperationType = operationType;
        }
        public OperationType? OperationType { get; set; }
    }

    public class DropEventArgs : DragDropEventArgs
    {
        internal DropEventArgs(UIElement dragSource, UIElement dropTarget, object data, MouseEventArgs mouse, OperationType? operationType)
            : base(dragSource, dropTarget, data, mouse)
        {
            OperationType = operationType;
        }
        public OperationType? OperationType { get; }
    }

    public class DropTarget : DependencyObject
    {
        public bool IsDropTarget { get; set; }
    }

    public class DragSource : DependencyObject
    {
        public bool IsDraggable { get; set; }

        public event EventHandler<DragDropStartEventArgs> DragStart;
        public event EventHandler<DragDropMoveEventArgs> DragOver;
        public event EventHandler<DropEventArgs> Drop;
        public event EventHandler<DragDropEventArgs> DragCancel;

        private UIElement element;
        private Point? pressedAt;
        private bool dragging;
        private UIElement currentTarget;
        private OperationType? currentOperation;

        internal void Attach(UIElement e)
        {
            element = e;
            e.PreviewMouseLeftButtonDown += Element_MouseDown;
            e.PreviewMouseMove += Element_MouseMove;
            e.PreviewMouseLeftButtonUp += Element_MouseUp;
            e.LostMouseCapture += Element_LostMouseCapture;
        }

        internal void Detach(UIElement e)
        {
            e.PreviewMouseLeftButtonDown -= Element_MouseDown;
            e.PreviewMouseMove -= Element_MouseMove;
            e.PreviewMouseLeftButtonUp -= Element_MouseUp;
            e.LostMouseCapture -= Element_LostMouseCapture;
            element = null;
        }

        private void Element_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsDraggable) pressedAt = e.GetPosition(element);
        }

        private void Element_MouseMove(object sender, MouseEventArgs e)
        {
            if (pressedAt == null || e.LeftButton != MouseButtonState.Pressed) return;
            if (!dragging)
            {
                Vector moved = e.GetPosition(element) - pressedAt.Value;
                if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance) return;
                // Data is null here and in every later event of this stub, because its DragSource
                // has no data object; the real DragSource hands its DataObject to the Data of each
                // drag-and-drop event.
                DragDropStartEventArgs start = new DragDropStartEventArgs(element, null, e);
                EventHandler<DragDropStartEventArgs> h = DragStart;
                if (h != null) h(this, start);
                if (start.Cancel) { pressedAt = null; return; }
                dragging = true;
                element.CaptureMouse();
            }
            currentTarget = TargetUnderMouse(e);
            currentOperation = currentTarget == null ? OperationType.DropNotAllowed : OperationType.Move;
            DragDropMoveEventArgs over = new DragDropMoveEventArgs(element, currentTarget, null, e, currentOperation.Value);
            EventHandler<DragDropMoveEventArgs> o = DragOver;
            if (o != null) o(this, over);
            currentOperation = over.OperationType;
        }

        private void Element_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!dragging) { pressedAt = null; return; }
            UIElement target = currentTarget;
            OperationType? operation = currentOperation;
            End();
            if (target != null)
            {
                EventHandler<DropEventArgs> d = Drop;
                if (d != null) d(this, new DropEventArgs(element, target, null, e, operation));
            }
            else
            {
                EventHandler<DragDropEventArgs> c = DragCancel;
                if (c != null) c(this, new DragDropEventArgs(element, null, null, e));
            }
        }

        private void Element_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (!dragging) return;
            End();
            EventHandler<DragDropEventArgs> c = DragCancel;
            if (c != null) c(this, new DragDropEventArgs(element, null, null, e));
        }

        private void End()
        {
            dragging = false;
            pressedAt = null;
            currentTarget = null;
            element.LostMouseCapture -= Element_LostMouseCapture;
            element.ReleaseMouseCapture();
            element.LostMouseCapture += Element_LostMouseCapture;
        }

        /// <summary>The nearest element under the mouse, other than the dragged one, whose DropTarget accepts drops.</summary>
        private UIElement TargetUnderMouse(MouseEventArgs e)
        {
            Window window = Window.GetWindow(element);
            if (window == null) return null;
            HitTestResult hit = VisualTreeHelper.HitTest(window, e.GetPosition(window));
            DependencyObject d = hit == null ? null : hit.VisualHit;
            while (d != null)
            {
                UIElement u = d as UIElement;
                DropTarget t = DragDropManager.GetDropTarget(d);
                if (u != null && u != element && t != null && t.IsDropTarget) return u;
                d = VisualTreeHelper.GetParent(d);
            }
            return null;
        }
    }

    public static class DragDropManager
    {
        public static readonly DependencyProperty DragSourceProperty = DependencyProperty.RegisterAttached(
            "DragSource", typeof(DragSource), typeof(DragDropManager), new PropertyMetadata(null, OnDragSourceChanged));
        public static readonly DependencyProperty DropTargetProperty = DependencyProperty.RegisterAttached(
            "DropTarget", typeof(DropTarget), typeof(DragDropManager), new PropertyMetadata(null));

        public static DragSource GetDragSource(DependencyObject d) { return (DragSource)d.GetValue(DragSourceProperty); }
        public static void SetDragSource(DependencyObject d, DragSource value) { d.SetValue(DragSourceProperty, value); }
        public static DropTarget GetDropTarget(DependencyObject d) { return (DropTarget)d.GetValue(DropTargetProperty); }
        public static void SetDropTarget(DependencyObject d, DropTarget value) { d.SetValue(DropTargetProperty, value); }

        private static void OnDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            if (element == null) return;
            DragSource oldSource = e.OldValue as DragSource;
            if (oldSource != null) oldSource.Detach(element);
            DragSource newSource = e.NewValue as DragSource;
            if (newSource != null) newSource.Attach(element);
        }
    }
}
