using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PELLERIX.Controls
{
    /// <summary>
    /// A number field with up and down buttons. Value stays within Minimum and Maximum; the buttons,
    /// the arrow keys and the mouse wheel change it by SmallChange, and it is shown with as many
    /// decimals as SmallChange has. A typed number is taken on Enter or when the field loses the
    /// focus. ValueChanged is RangeBase's.
    /// </summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Up", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Down", Type = typeof(ButtonBase))]
    public class SpinBox : RangeBase
    {
        private TextBox _text;

        static SpinBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpinBox), new FrameworkPropertyMetadata(typeof(SpinBox)));
            SmallChangeProperty.OverrideMetadata(typeof(SpinBox), new FrameworkPropertyMetadata(1.0, (o, e) => ((SpinBox)o).showValue()));
            // without a Maximum set, the box is open upwards
            MaximumProperty.OverrideMetadata(typeof(SpinBox), new FrameworkPropertyMetadata(100000.0));
            FocusableProperty.OverrideMetadata(typeof(SpinBox), new FrameworkPropertyMetadata(true));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_text != null)
            {
                _text.LostKeyboardFocus -= text_LostKeyboardFocus;
                _text.PreviewKeyDown -= text_PreviewKeyDown;
            }
            _text = GetTemplateChild("PART_TextBox") as TextBox;
            if (_text != null)
            {
                _text.LostKeyboardFocus += text_LostKeyboardFocus;
                _text.PreviewKeyDown += text_PreviewKeyDown;
            }
            ButtonBase up = GetTemplateChild("PART_Up") as ButtonBase;
            if (up != null)
                up.Click += (s, e) => step(1);
            ButtonBase down = GetTemplateChild("PART_Down") as ButtonBase;
            if (down != null)
                down.Click += (s, e) => step(-1);
            showValue();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // the box itself hands the focus on to its text field
            if (e.NewFocus == this && _text != null)
            {
                _text.Focus();
                _text.SelectAll();
            }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            showValue();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (IsEnabled && IsKeyboardFocusWithin)
            {
                step(e.Delta > 0 ? 1 : -1);
                e.Handled = true;
            }
        }

        private void step(int direction)
        {
            takeText();
            Value = Math.Round(Value + direction * SmallChange, decimals());
        }

        private int decimals()
        {
            double s = Math.Abs(SmallChange);
            int d = 0;
            while (d < 6 && Math.Abs(s - Math.Round(s, d)) > 1e-9)
                d++;
            return d;
        }

        private void showValue()
        {
            if (_text != null)
                _text.Text = Value.ToString("F" + decimals(), CultureInfo.CurrentCulture);
        }

        /// <summary>Takes the typed number; a text that is no number shows the value again.</summary>
        private void takeText()
        {
            if (_text == null)
                return;
            double v;
            if (double.TryParse(_text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out v))
                Value = v;
            showValue();
        }

        private void text_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            takeText();
        }

        private void text_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    takeText();
                    e.Handled = true;
                    break;
                case Key.Up:
                    step(1);
                    e.Handled = true;
                    break;
                case Key.Down:
                    step(-1);
                    e.Handled = true;
                    break;
            }
        }
    }
}
