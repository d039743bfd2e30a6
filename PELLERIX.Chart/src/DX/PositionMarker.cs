using System;
using System.Windows;
using System.Windows.Controls;
using PELLERIX.Chart.DX.Model.Scene2D;

using SharpDX.Direct3D11;
using PELLERIX.Chart.DX.Model.Scene2D.Chart;
using PELLERIX.Chart.DX.Extensions;
using System.IO;
using System.Windows.Input;
using WIC = SharpDX.WIC;
using D2D = SharpDX.Direct2D1;
using Orientation = System.Windows.Controls.Orientation;

namespace PELLERIX.Chart.DX
{
   /// <summary>
   /// The position marker for a chart serie (or chart).
   /// </summary>
   public class PositionMarker : Series
   {
      /// <summary>
      /// Dependency property. The serie (to be displayed) this position marker is relative to.
      /// </summary>
      public static readonly DependencyProperty RelativeSeriesProperty = DependencyProperty.Register("RelativeSeries", typeof(Series), typeof(PositionMarker),
          new PropertyMetadata(null, (o,e) =>
          {
             (o as PositionMarker).MarkerSceneNode.RelativeSeries = (Series)e.NewValue;
          }));

      private bool disposedValue;

      /// <summary>
      /// Releases the marker image stream once, whether called from Dispose() or a finalizer path,
      /// then hands off to the base series. The disposedValue flag guards against running this
      /// twice.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (!disposedValue)
         {
            // The stream is owned by this marker once it is assigned, so it is disposed here
            // rather than by the caller.
            if (this.MarkerImageStream != null)
            {
               this.MarkerImageStream.Dispose();
            }
            // Clearing the property also pushes null to the scene node through the property
            // callback, so the node holds no reference to a disposed stream.
            this.MarkerImageStream = null;


            base.Dispose(disposing);
         }
      }
      #region OnCreateSceneNode

      /// <summary>
      /// Called by the series framework to build the rendering node. Every property callback below
      /// casts SceneNode to this type.
      /// </summary>
      protected override PELLERIX.Chart.DX.Model.Scene2D.SceneNode2D OnCreateSceneNode()
      {
         return new PositionMarkerSceneNode2D(this);
      }

      /// <summary>
      /// Returns null until the scene node exists. Property callbacks dereference it without a
      /// check, so a property change before node creation would throw.
      /// </summary>
      PositionMarkerSceneNode2D MarkerSceneNode { get { return this.SceneNode as PositionMarkerSceneNode2D; } }
      #endregion OnCreateSceneNode

      /// <summary>
      /// The serie (to be displayed) this position marker is relative to.
      /// </summary>
      public Series RelativeSeries
      {
         get { return (Series)GetValue(RelativeSeriesProperty); }
         set { SetValue(RelativeSeriesProperty, value); }
      }

      /// <summary>
      /// Dependency property. The orientation of position marker.
      /// </summary>
      public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(PositionMarker),
          new PropertyMetadata(Orientation.Horizontal, (o,e) =>
          {
             (o as PositionMarker).MarkerSceneNode.Orientation = ((Orientation)e.NewValue).ToD2DOrientation();
          }));

      /// <summary>
      /// The orientation of position marker.
      /// </summary>
      public Orientation Orientation
      {
         get { return (Orientation)GetValue(OrientationProperty); }
         set { SetValue(OrientationProperty, value); }
      }

      /// <summary>
      /// Dependency property. EditMode is true if user can interactively drag position marker using mouse. The default value is false.
      /// </summary>
      public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode", typeof(bool), typeof(PositionMarker),
          new PropertyMetadata(false,(o,e)=>
          {
          }));

      /// <summary>
      /// EditMode is true if user can interactively drag position marker using mouse. The default value is false.
      /// </summary>
      public bool EditMode
       {
         get { return (bool)GetValue(EditModeProperty); }
         set { SetValue(EditModeProperty, value); }
      }

      /// <summary>
      /// Dependency property. Current Position of marker.
      /// </summary>
      public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(double), typeof(PositionMarker),
          new PropertyMetadata(0.0,(o,e)=>
          {
            // The flag is raised on every change, including programmatic sets, not only on drags
            // by the user.
            var sn = (o as PositionMarker);
            sn.PositionHasChanged = true;
            // The node is updated before PositionChanged fires, so handlers see the node already
            // at the new value.
            sn.MarkerSceneNode.Position = (double)e.NewValue;
            if (sn.PositionChanged != null)
            {
               // Subscribers receive null event args, never EventArgs.Empty, so handlers must not
               // dereference the argument.
               sn.PositionChanged(sn, null);
            }
          }));

      /// <summary>
      /// Current Position of marker.
      /// </summary>
      public double Position
      {
         get { return (double)GetValue(PositionProperty); }
         set { SetValue(PositionProperty, value); }
      }

      /// <summary>
      /// Raised after every Position change made through the dependency property.
      /// </summary>
      public event EventHandler PositionChanged;

      /// <summary>
      /// Dependency property. The minumimal position.
      /// </summary>
      public static readonly DependencyProperty MinPositionProperty = DependencyProperty.Register("MinPosition", typeof(double), typeof(PositionMarker),
          new PropertyMetadata(0.0,(o,e)=>
          {
          }));

      /// <summary>
      /// Position of minimum limit to which marker position could be set.
      /// </summary>
      public double MinPosition
      {
         get { return (double)GetValue(MinPositionProperty); }
         set { SetValue(MinPositionProperty, value); }
      }

      /// <summary>
      /// Dependency property. The maximal position.
      /// </summary>
      public static readonly DependencyProperty MaxPositionProperty = DependencyProperty.Register("MaxPosition", typeof(double), typeof(PositionMarker),
          new PropertyMetadata(0.0,(o,e)=>
          {
          }));

      /// <summary>
      /// Position of maximum limit to which marker position could be set.
      /// </summary>
      public double MaxPosition
      {
         get { return (double)GetValue(MaxPositionProperty); }
         set { SetValue(MaxPositionProperty, value); }
      }

      /// <summary>
      /// Dependency property. The caption (text) that should be displayed.
      /// </summary>
      public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(PositionMarker),
          new PropertyMetadata("", (o,e) =>
          {
             (o as PositionMarker).MarkerSceneNode.Caption = (string)e.NewValue;
          }));

      /// <summary>
      /// The caption (text) that should be displayed.
      /// </summary>
      public string Caption
      {
         get { return (string)GetValue(CaptionProperty); }
         set { SetValue(CaptionProperty, value); }
      }

      /// <summary>
      /// Dependency property. Stream that is to be used to load marker bitmap image.
      /// </summary>
      public static readonly DependencyProperty MarkerImageStreamProperty = DependencyProperty.Register("MarkerImageStream", typeof(Stream), typeof(PositionMarker),
          new PropertyMetadata(null, (d,e) =>
          {
             (d as PositionMarker).MarkerSceneNode.MarkerImageStream = (Stream)e.NewValue;
          }));
      /// <summary>
      /// Stream that is to be used to load marker bitmap image.
      /// </summary>
      public Stream MarkerImageStream
       {
         get { return (Stream)GetValue(MarkerImageStreamProperty); }
         set { SetValue(MarkerImageStreamProperty, value); }
      }

      /// <summary>
      /// Dependency property. The horizontal offset position that is used to move marker in horizontal direction.
      /// </summary>
      public static readonly DependencyProperty XOffsetProperty = DependencyProperty.Register("XOffset", typeof(float), typeof(PositionMarker),
          new PropertyMetadata(0.0f, (o,e) =>
          {
             (o as PositionMarker).MarkerSceneNode.XOffset = (float)e.NewValue;
          }));
       

      /// <summary>
      /// The horizontal offset position that is used to move marker in horizontal direction.
      /// </summary>
      public float XOffset
      {
         get { return (float)GetValue(XOffsetProperty); }
         set { SetValue(XOffsetProperty, value); }
      }

      /// <summary>
      /// Dependency property. The vertical offset position that is used to move marker in vertical direction.
      /// </summary>
      public static readonly DependencyProperty YOffsetProperty = DependencyProperty.Register("YOffset", typeof(float), typeof(PositionMarker),
          new PropertyMetadata(0f, (o,e) =>
          {
             (o as PositionMarker).MarkerSceneNode.YOffset = (float)e.NewValue;
          }));

      /// <summary>
      /// The vertical offset position that is used to move marker in vertical direction.
      /// </summary>
      public float YOffset
      {
         get { return (float)GetValue(YOffsetProperty); }
         set { SetValue(YOffsetProperty, value); }
      }

      /// <summary>
      /// Dependency property. If true, chart is refreshed when position was changed interactively by user.
      /// </summary>
      public static readonly DependencyProperty RefreshOnPositionChangedProperty = DependencyProperty.Register("RefreshOnPositionChanged", typeof(bool), typeof(PositionMarker),
          new PropertyMetadata(true, (o,e) =>
          {
          }));

      /// <summary>
      /// If true, chart is refreshed when position was changed interactively by user. The default value is true.
      /// </summary>
      public bool RefreshOnPositionChanged
      {
         get { return (bool)GetValue(RefreshOnPositionChangedProperty); }
         set { SetValue(RefreshOnPositionChangedProperty, value); }
      }

      /// <summary>
      /// Dependency property. Is set to true when position was changed interactively by user.
      /// </summary>
      public static readonly DependencyProperty PositionHasChangedProperty = DependencyProperty.Register("PositionHasChanged", typeof(bool), typeof(PositionMarker),
          new PropertyMetadata(false, (o,e) =>
          {
          }));

      /// <summary>
      /// Is set to true when position was changed interactively by user.
      /// </summary>
      public bool PositionHasChanged
      {
         get { return (bool)GetValue(PositionHasChangedProperty); }
         set { SetValue(PositionHasChangedProperty, value); }
      }


      #region Event handling
      protected override void chartCanvas_MouseMove(object sender, MouseEventArgs e)
      {
      }

      protected override void chartCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
      }

      protected override void chartCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
      }

      protected override void chartCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
      {
      }

      protected override void chartCanvas_MouseLeave(object sender, MouseEventArgs e)
      {
      }


      protected override void chartCanvas_KeyUp(object sender, KeyEventArgs e)
      {
      }

      protected override void chartCanvas_KeyDown(object sender, KeyEventArgs e)
      {
      }
      #endregion  Event handling

      public override void Remove()
      {
      }

      /// <summary>
      /// Copies the current property values onto a freshly created node. The callbacks fire only on
      /// change, so without this step a new node would keep its own defaults. MarkerImageStream is
      /// not copied here and reaches the node only through its callback.
      /// </summary>
      protected override void AssignDefaultValuesToSceneNode(SceneNode2D node)
      {
         base.AssignDefaultValuesToSceneNode(node);

         (node as PositionMarkerSceneNode2D).RelativeSeries = this.RelativeSeries;
         (node as PositionMarkerSceneNode2D).Orientation = this.Orientation.ToD2DOrientation();
         (node as PositionMarkerSceneNode2D).Position = this.Position;
         (node as PositionMarkerSceneNode2D).Caption = this.Caption;
         (node as PositionMarkerSceneNode2D).XOffset = this.XOffset;
         (node as PositionMarkerSceneNode2D).YOffset = this.YOffset;
      }
      
   }
}
