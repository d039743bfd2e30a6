/*
 * A RangeBase knob that maps Value to a pointer angle for its template. Every change of Value,
 * Minimum or Maximum recomputes Angle. Dragging turns the mouse position around the control's
 * centre into an angle and then into a rounded Value, whose change updates Angle and raises
 * OnDialValueChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PELLERIX.Controls
{
    public delegate void DialValueChangedEventHandler(object sender, double value);

    /// <summary>
    /// A round knob: the pointer's angle clockwise from the top shows Value, a full turn being
    /// Minimum to Maximum (0..360 unless set, e.g. a wind direction). Dragging with the mouse turns
    /// it; OnDialValueChanged reports each new value.
    /// </summary>
    public class Dial : RangeBase
    {
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(Dial), new PropertyMetadata(0.0));

        static Dial()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Dial), new FrameworkPropertyMetadata(typeof(Dial)));
            // With the default Minimum of 0, Value then reads directly as degrees.
            MaximumProperty.OverrideMetadata(typeof(Dial), new FrameworkPropertyMetadata(360.0));
        }

        public event DialValueChangedEventHandler OnDialValueChanged;

        /// <summary>Angle of the pointer in degrees (for the template).</summary>
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            private set { SetValue(AngleProperty, value); }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            updateAngle();
            DialValueChangedEventHandler h = OnDialValueChanged;
            if (h != null)
                h(this, newValue);
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            updateAngle();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            updateAngle();
        }

        private void updateAngle()
        {
            double range = Maximum - Minimum;
            // For example, Minimum 0, Maximum 100 and Value 25 give 90 degrees. An empty or
            // inverted range gives 0 instead of dividing by zero.
            Angle = range > 0 ? (Value - Minimum) / range * 360.0 : 0;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!IsEnabled)
                return;
            // Capturing keeps move events arriving while the button is held, even outside the
            // knob, until OnMouseLeftButtonUp releases it.
            CaptureMouse();
            turnTo(e.GetPosition(this));
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
                turnTo(e.GetPosition(this));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsMouseCaptured)
                ReleaseMouseCapture();
        }

        private void turnTo(Point p)
        {
            double dx = p.X - ActualWidth / 2;
            double dy = p.Y - ActualHeight / 2;
            // At the exact centre the direction is undefined, so the value is left as it is.
            if (Math.Abs(dx) < 1e-6 && Math.Abs(dy) < 1e-6)
                return;
            // Atan2(dx, -dy) measures clockwise from the top because screen y grows downwards: a
            // point right of centre gives 90, below gives 180, and left gives -90, which is
            // wrapped to 270.
            double angle = Math.Atan2(dx, -dy) * 180.0 / Math.PI;
            if (angle < 0)
                angle += 360;
            // The result is rounded to a whole number. On 0..360 this yields whole degrees, and a
            // point just left of the top (359.6) gives 360, the Maximum.
            Value = Math.Round(Minimum + angle / 360.0 * (Maximum - Minimum));
        }
    }
}
