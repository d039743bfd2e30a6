/*
 * A templated control that slides a marker shape sideways to show BFValue. The marker is
 * repositioned whenever the value changes, the control is resized or the template is applied, and
 * nothing happens until the template supplies a PART_Marker path.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GARVATRO.Controls
{
    [TemplatePart(Name = ElementMarker, Type = typeof(System.Windows.Shapes.Path))]
    public class BFControl : Control
    {
        private const string ElementMarker = "PART_Marker";
        private System.Windows.Shapes.Path markerPath;

        /// <summary>
        /// Defaults to 0.5; every change reruns updatePosition.
        /// </summary>
        public static readonly DependencyProperty BFValueProperty =
          DependencyProperty.Register(
            "BFValue",
            typeof(double),
            typeof(BFControl),
            new PropertyMetadata(0.5, (o, e) => (o as BFControl).updatePosition()
          )
      );

        static BFControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(BFControl), new FrameworkPropertyMetadata(typeof(BFControl)));
        }

        public double BFValue
        {
            get { return (double)GetValue(BFValueProperty); }
            set { SetValue(BFValueProperty, value); }
        }
        private void updatePosition()
        {
            if (markerPath != null)
            {
                double realWidth = 220.0;
                // Maps the value onto a 0 to 220 scale: 0.49 gives 0 and each 0.001 above it adds
                // 1, so 0.6 gives 110 and anything above 0.71 is clamped to 220.
                double cBF = (BFValue - 0.49) * 1000.0;
                if (cBF < 0) cBF = 0;
                if (cBF > realWidth) cBF = realWidth;

                // Rescales to the rendered width: with ActualWidth 440 the factor is 0.5, so 110
                // becomes 220, and the marker's left edge is set 10 units left of that.
                var widthFactor = realWidth / this.ActualWidth;
                var actValue = cBF / widthFactor;
                Canvas.SetLeft(markerPath, actValue-10.0);
            }

        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            updatePosition();
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            markerPath = (System.Windows.Shapes.Path)this.GetTemplateChild(ElementMarker);

            updatePosition();
        }
    }
}
