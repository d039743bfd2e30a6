/*
 * Marks a span from StartPosition to EndPosition along one orientation, with an optional caption.
 * Each dependency property's change callback writes the new value onto the RangeMarkerSceneNode2D
 * built by OnCreateSceneNode, and AssignDefaultValuesToSceneNode copies all four current values
 * onto a node when it is set up. Values pass through unchecked: StartPosition 5 with EndPosition 2
 * reaches the node as 5 and 2.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PELLERIX.Chart.Helix
{
    /// <summary>
    /// ExpandableObjectConverter lets a property grid show a RangeMarker as an expandable entry
    /// listing its own properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class RangeMarker : Series
    {
		#region Properties

		/// <summary>
		/// Typed view of SceneNode, null if SceneNode is of another type; RangeMarkerSceneNode2D is
		/// the type OnCreateSceneNode returns for this class.
		/// </summary>
		public SceneNode.RangeMarkerSceneNode2D RangeScene { get { return this.SceneNode as SceneNode.RangeMarkerSceneNode2D; } }

		#endregion

		#region Dependency Properties

        /// <summary>
        /// Converted with ToD2DOrientation before it reaches the node, matching what
        /// AssignDefaultValuesToSceneNode passes.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register( "Orientation", typeof(Orientation), typeof(RangeMarker),
			new PropertyMetadata( Orientation.Horizontal,
				( o, e ) =>
				{
					( o as RangeMarker ).RangeScene.Orientation = ( ( Orientation )e.NewValue ).ToD2DOrientation();
				} ) );

		/// <summary>
		/// Both positions default to 0.0, so a new marker describes a zero-width span until they
		/// are set; WPF calls these callbacks only when the value actually changes.
		/// </summary>
		public static readonly DependencyProperty StartPositionProperty =
            DependencyProperty.Register( "StartPosition", typeof(double), typeof(RangeMarker),
			new PropertyMetadata( 0.0,
				( o, e ) =>
				{
                    ( o as RangeMarker ).RangeScene.StartPosition = ( double )e.NewValue;
				} ) );

		public static readonly DependencyProperty EndPositionProperty =
            DependencyProperty.Register( "EndPosition", typeof(double), typeof(RangeMarker),
			new PropertyMetadata( 0.0, 
				( o, e ) =>
                {
                    ( o as RangeMarker ).RangeScene.EndPosition = ( double )e.NewValue;
                } ) );

        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(RangeMarker),
            new PropertyMetadata("",
                (o, e) =>
                {
                    (o as RangeMarker).RangeScene.Caption = (string)e.NewValue;
                }));
        #endregion

        #region Public Properties

        public Orientation Orientation
		{
			get { return ( Orientation )GetValue( OrientationProperty ); }
			set { SetValue( OrientationProperty, value ); }
        }

        public double StartPosition
		{
			get { return ( double )GetValue( StartPositionProperty ); }
			set { SetValue( StartPositionProperty, value ); }
        }

        public double EndPosition
		{
			get { return ( double )GetValue( EndPositionProperty ); }
			set { SetValue( EndPositionProperty, value ); }
        }

        public string Caption
        {
            get { return ( string )GetValue( CaptionProperty ); }
            set { SetValue( CaptionProperty, value ); }
        }
        #endregion

        #region Constructor
        public RangeMarker()
        {
        }
        #endregion

        #region Override Methods

        protected override void chartCanvas_MouseMove( object sender, System.Windows.Input.MouseEventArgs e )
        {
        }

        protected override void chartCanvas_MouseLeftButtonUp( object sender, System.Windows.Input.MouseButtonEventArgs e )
        {
        }

        protected override void chartCanvas_MouseLeftButtonDown( object sender, System.Windows.Input.MouseButtonEventArgs e )
        {
        }

        protected override void chartCanvas_PreviewMouseMove( object sender, System.Windows.Input.MouseEventArgs e )
        {
        }

        protected override void chartCanvas_MouseLeave( object sender, System.Windows.Input.MouseEventArgs e )
        {
        }

        protected override void chartCanvas_KeyUp( object sender, System.Windows.Input.KeyEventArgs e )
        {
        }

        protected override void chartCanvas_KeyDown( object sender, System.Windows.Input.KeyEventArgs e )
        {
        }

        public override void Remove()
        {
        }

		protected override HelixToolkit.Wpf.SharpDX.Model.Scene2D.SceneNode2D OnCreateSceneNode()
		{
			return new SceneNode.RangeMarkerSceneNode2D( this );
		}

        /// <summary>
        /// The base assigns its values first; the copies here must cover every property that has a
        /// change callback, or a value set before the node existed would not reach it.
        /// </summary>
        protected override void AssignDefaultValuesToSceneNode( HelixToolkit.Wpf.SharpDX.Model.Scene2D.SceneNode2D node )
		{
			base.AssignDefaultValuesToSceneNode( node );

			( node as PELLERIX.Chart.Helix.SceneNode.RangeMarkerSceneNode2D ).Orientation = ( this.Orientation ).ToD2DOrientation();
            ( node as PELLERIX.Chart.Helix.SceneNode.RangeMarkerSceneNode2D ).StartPosition = this.StartPosition;
            ( node as PELLERIX.Chart.Helix.SceneNode.RangeMarkerSceneNode2D ).EndPosition = this.EndPosition;
            ( node as PELLERIX.Chart.Helix.SceneNode.RangeMarkerSceneNode2D ).Caption = this.Caption;
        }
        #endregion

    }
}
