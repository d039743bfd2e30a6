/*
 * Draws a gear indicator onto a templated canvas, either as text or as a small drawing of two
 * chain rings and ten sprockets. Changes to Gear, UsedGear, Automatic or TextView, a newly applied
 * template and any render size change all rebuild the canvas from scratch through updateView.
 * updateView does nothing until OnApplyTemplate has found PART_Canvas. DeviceErgoMeter splits each
 * gear number into a front and a back gear for the drawing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using GARVATRO.Database;
using GARVATRO.Device;


namespace GARVATRO.Controls
{
   [TemplatePart(Name = ElementCanvas, Type = typeof(Canvas))]
   public class GearView : Control
   {
      private const string ElementCanvas = "PART_Canvas";
      private Canvas _canvas;
      #region Dependency Properties
      public static readonly DependencyProperty GearProperty = DependencyProperty.Register("Gear", typeof(int), typeof(GearView), new PropertyMetadata(1, (o, e) =>
      {
         (o as GearView).updateView();
      }));
      public static readonly DependencyProperty UsedGearProperty = DependencyProperty.Register("UsedGear", typeof(int), typeof(GearView), new PropertyMetadata(1, (o, e) =>
      {
         (o as GearView).updateView();
      }));
      public static readonly DependencyProperty AutomaticProperty = DependencyProperty.Register("Automatic", typeof(bool), typeof(GearView), new PropertyMetadata(false, (o, e) =>
      {
         (o as GearView).updateView();
      }));
      public static readonly DependencyProperty TextViewProperty = DependencyProperty.Register("TextView", typeof(bool), typeof(GearView), new PropertyMetadata(true, (o, e) =>
      {
         (o as GearView).updateView();
      }));
      /// <summary>
      /// IsFullscreen has no change callback, so changing it alone does not redraw; the next
      /// rebuild picks up the new label style.
      /// </summary>
      public static readonly DependencyProperty IsFullscreenProperty = DependencyProperty.Register("IsFullscreen", typeof(bool), typeof(GearView), new PropertyMetadata(false));
      #endregion

      #region Properties
      public Int32 Gear
      {
         get
         {
            return (Int32)GetValue(GearProperty);
         }
         set
         {
            SetValue(GearProperty, value);
         }
      }
      public Int32 UsedGear
      {
         get
         {
            return (Int32)GetValue(UsedGearProperty);
         }
         set
         {
            SetValue(UsedGearProperty, value);
         }
      }

      public bool Automatic
      {
         get
         {
            return (bool)GetValue(AutomaticProperty);
         }
         set
         {
            SetValue(AutomaticProperty, value);
         }
      }
      public bool TextView
      {
         get
         {
            return (bool)GetValue(TextViewProperty);
         }
         set
         {
            SetValue(TextViewProperty, value);
         }
      }
      public bool IsFullscreen
      {
         get
         {
            return (bool)GetValue(IsFullscreenProperty);
         }
         set
         {
            SetValue(IsFullscreenProperty, value);
         }
      }
      #endregion

      static GearView()
      {
         // Makes the control use the style defined for GearView, which supplies the template
         // holding PART_Canvas.
         DefaultStyleKeyProperty.OverrideMetadata(typeof(GearView), new FrameworkPropertyMetadata(typeof(GearView)));
      }
      public void updateView()
      {
         if (_canvas != null)
         {
            _canvas.Children.Clear();
            if (TextView)
            {
               TextBlock label = new TextBlock();

               // UsedGear 5 with Gear 7 shows "5 / 7"; equal values show just the number.
               if (UsedGear != Gear)
               {
                  label.Text = UsedGear.ToString() + " / " + Gear.ToString();
               }
               else
               {
                  label.Text = UsedGear.ToString();
               }
               // The style comes from the resource key FullscreenValueLabelStyle or
               // ValueLabelStyle, and the canvas is then sized to the label as measured within 100
               // by 50.
               label.SetResourceReference(TextBlock.StyleProperty, (IsFullscreen ? "Fullscreen" : "") + "ValueLabelStyle");
               _canvas.Children.Add(label);

               label.Measure(new Size(100, 50));

               _canvas.Height = label.DesiredSize.Height;
               _canvas.Width = label.DesiredSize.Width;
               Canvas.SetLeft(label, 0);
               Canvas.SetTop(label, 0);
            }
            else
            {
               int usedFG = DeviceErgoMeter.GetFrontGear(UsedGear);
               int usedBG = DeviceErgoMeter.GetBackGear(UsedGear);

               int fg = DeviceErgoMeter.GetFrontGear(Gear);
               int bg = DeviceErgoMeter.GetBackGear(Gear);

               // This hidden "1" label is measured only to get the text height, which sets the
               // canvas height, and to reserve space between the chain rings and the sprockets.
               Label flabel = new Label();
               flabel.Content = "1";
               flabel.HorizontalContentAlignment = HorizontalAlignment.Center;
               flabel.FontSize = this.FontSize;
               flabel.FontFamily = this.FontFamily;
               flabel.Foreground = this.Foreground;
               flabel.FontWeight = this.FontWeight;
               flabel.Visibility = Visibility.Hidden;
               _canvas.Children.Add(flabel);

               flabel.Measure(new Size(100, 50));
               flabel.Width = flabel.DesiredSize.Width;
               Canvas.SetLeft(flabel, 20);
               Canvas.SetTop(flabel, 0);
               _canvas.Height = flabel.DesiredSize.Height;

               double legHeight = 24;
               // Strokes are 24 high and centred vertically; a canvas 30 high gives legTop 3.
               double legTop = (_canvas.Height - legHeight) / 2;
               // double static setting of chain ring
               for (int i = 1; i <= 2; i++)
               {
                  Path path = new Path();
                  // The two ring strokes start at x 6 and 12, and the first is 2 shorter at each
                  // end.
                  path.Data = new LineGeometry(new Point(i * 6, legTop + (i == 1 ? 2 : 0)), new Point(2 + i * 6, legTop + legHeight - (i == 1 ? 2 : 0)));
                  path.StrokeThickness = 4;
                  // The used gear is white, the set gear aqua when it differs, and all others
                  // gray; white wins when both match.
                  path.Stroke = (usedFG == i ? Brushes.White : fg == i ? Brushes.Aqua : Brushes.Gray);
                  _canvas.Children.Add(path);

               }

               double left = 20;

               left += flabel.Width + 3;
               // double static setting of ritzel ring
               for (int i = 1; i <= 10; i++)
               {
                  Path path = new Path();
                  // Sprocket i starts at left + 6i and is shortened by i-1 at both ends, so
                  // sprocket 1 is 24 high and sprocket 10 is 6 high.
                  path.Data = new LineGeometry(new Point(left + 2 + i * 6, legTop + (i - 1)), new Point(left + i * 6, legTop + legHeight - (i - 1)));
                  path.StrokeThickness = 4;
                  path.Stroke = (usedBG == i ? Brushes.White : bg == i ? Brushes.Aqua : Brushes.Gray);
                  _canvas.Children.Add(path);
               }
               // The last sprocket ends at left + 62, so adding 65 leaves room for its 4-wide
               // stroke.
               _canvas.Width = left + 65;
            }
         }
      }
      protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
      {
         base.OnRenderSizeChanged(sizeInfo);

         updateView();
      }

      public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();

         // A template without PART_Canvas leaves _canvas null, and updateView then draws nothing.
         _canvas = GetTemplateChild(ElementCanvas) as Canvas;
         updateView();
      }
   }
}
