using System.Windows;
using System.Windows.Controls;
using PELLERIX.Chart.DX.Model.Scene2D;
using SharpDX.Direct3D11;
using PELLERIX.Chart.DX.Model.Scene2D.Chart;
using PELLERIX.Chart.DX.Extensions;
using System.Windows.Input;
using WIC = SharpDX.WIC;
using D2D = SharpDX.Direct2D1;
using Orientation = System.Windows.Controls.Orientation;

namespace PELLERIX.Chart.DX
{
   /// <summary>
   /// The range marker for a chart serie.
   /// </summary>
   /// <seealso cref="PELLERIX.Chart.DX.Series" />
   public class RangeMarker : Series
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="RangeMarker"/> class.
      /// </summary>
      public RangeMarker() : base() {}

      ///<summary>
      /// Property. scene node which holds a object describing this range marker.
      ///</summary>
      public RangeMarkerSceneNode2D RangeScene {get {return this.SceneNode as RangeMarkerSceneNode2D;}}
      
      #region Orientation dependency property
      /// <summary>
      /// Dependency property. The orientation of position marker.
      /// </summary>
      public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RangeMarker),
			new PropertyMetadata(Orientation.Horizontal, (o,e)=>
		   {
			   (o as RangeMarker).RangeScene.Orientation = ((Orientation)e.NewValue).ToD2DOrientation();
		   }));

      /// <summary>
      /// The orientation of position marker.
      /// </summary>
      public System.Windows.Controls.Orientation Orientation
       {
         get { return (System.Windows.Controls.Orientation)GetValue(OrientationProperty); }
         set { SetValue(OrientationProperty, value); }
      }

      #endregion Orientation dependency property
      #region StartPosition dependency property
      /// <summary>
      /// Dependency property. Start position of the range marker.
      /// </summary>
      public static readonly DependencyProperty StartPositionProperty = DependencyProperty.Register("StartPosition", typeof(double), typeof(RangeMarker),
			new PropertyMetadata(0.0, (o,e) =>
			{
				(o as RangeMarker).RangeScene.StartPosition = (double)e.NewValue;
			}));

      /// <summary>
      /// The start position of the range marker.
      /// </summary>
      public double StartPosition
      {
         get { return (double)GetValue(StartPositionProperty); }
         set { SetValue(StartPositionProperty, value); }
      }
      #endregion StartPosition dependency property
      #region EndPosition dependency property
      /// <summary>
      /// Dependency property. End position of the range marker.
      /// </summary>
      public static readonly DependencyProperty EndPositionProperty = DependencyProperty.Register("EndPosition", typeof(double), typeof(RangeMarker),
			new PropertyMetadata(0.0,(o,e) =>
			{
				(o as RangeMarker).RangeScene.EndPosition = (double)e.NewValue;
			}));
      /// <summary>
      /// The end position of the range marker.
      /// </summary>
      public double EndPosition
      {
         get { return (double)GetValue(EndPositionProperty); }
         set { SetValue(EndPositionProperty, value); }
      }
      #endregion EndPosition dependency property
      #region Caption dependency property
      /// <summary>
      /// Dependency property. The caption (text) that should be displayed with this range marker.
      /// </summary>
      public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(RangeMarker),
			new PropertyMetadata("",(o,e) =>
			{
				(o as RangeMarker).RangeScene.Caption = (string)e.NewValue;
			}));
      /// <summary>
      /// The caption (text) that should be displayed with this range marker.
      /// </summary>
      public string Caption
      {
         get { return (string)GetValue(CaptionProperty); }
         set { SetValue(CaptionProperty, value); }
      }
		#endregion Caption dependency property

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

      #region interface towards scene node framework
      /// <summary>
      /// Called to create the scene node corresponding to this series type.
      /// </summary>
      /// <returns></returns>
      protected override SceneNode2D OnCreateSceneNode()
      {
         // Created by the series framework. RangeScene and all the callbacks depend on the node
         // being of this type.
         return new RangeMarkerSceneNode2D(this);
      }

      /// <summary>
      /// Assign default scene node values.
      /// </summary>
      /// <param name="node"></param>
      protected override void AssignDefaultValuesToSceneNode(SceneNode2D node)
      {
			// The property callbacks run only on change, so a new node receives the current values
			// here instead of keeping its own defaults.
			base.AssignDefaultValuesToSceneNode(node);

         var rm = node as RangeMarkerSceneNode2D;
			rm.Orientation = this.Orientation.ToD2DOrientation();
			// Start and end are passed through unchanged. Nothing here orders them, so
			// StartPosition may be greater than EndPosition.
			rm.StartPosition = this.StartPosition;
			rm.EndPosition = this.EndPosition;
			rm.Caption = this.Caption;
      }
      #endregion interface towards scene node framework
   }
}
