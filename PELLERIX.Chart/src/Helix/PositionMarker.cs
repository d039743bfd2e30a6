/*
 * Places one marker at Position along one orientation, optionally tied to a RelativeSeries, with a
 * caption, an image read from a stream and pixel offsets. Each dependency property's change
 * callback writes the new value straight onto the PositionMarkerSceneNode2D that OnCreateSceneNode
 * builds. AssignDefaultValuesToSceneNode copies the current values onto a node when it is set up,
 * so a new property needs both a callback and a line there. Position changes also raise
 * PositionChanged, and Dispose releases the image stream.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace PELLERIX.Chart.Helix
{
    public class PositionMarker : Series
    {
        #region Dependency Properties

        /// <summary>
        /// Change callbacks write through MarkerSceneNode, so they rely on SceneNode being the
        /// PositionMarkerSceneNode2D that OnCreateSceneNode returns; WPF runs them only when the
        /// effective value actually changes.
        /// </summary>
        public static readonly DependencyProperty RelativeSeriesProperty =
            DependencyProperty.Register( "RelativeSeries", typeof( Series ), typeof( PositionMarker ),
            new PropertyMetadata( null,
                ( o, e ) =>
                {
                    ( o as PositionMarker ).MarkerSceneNode.RelativeSeries = ( Series )e.NewValue;
                } ) );

		/// <summary>
		/// The WPF Orientation is converted with ToD2DOrientation before it reaches the node; until
		/// the property is set, AssignDefaultValuesToSceneNode passes the Horizontal default the
		/// same way.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register( "Orientation", typeof(Orientation), typeof(PositionMarker),
			new PropertyMetadata( Orientation.Horizontal,
				( o, e ) =>
				{
					( o as PositionMarker ).MarkerSceneNode.Orientation = ( ( Orientation )e.NewValue ).ToD2DOrientation();
                 } ) );

        public static readonly DependencyProperty EditModeProperty =
            DependencyProperty.Register("EditMode", typeof(bool), typeof(PositionMarker),
            new PropertyMetadata(false,
                (o, e) =>
                {
                }));

        /// <summary>
        /// The node receives the new position before PositionChanged is raised, so handlers run
        /// after the node already holds it. Because WPF calls this only on a real change, setting
        /// Position to 3.0 twice in a row raises the event once.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register( "Position", typeof(double), typeof(PositionMarker),
			new PropertyMetadata( 0.0,
				( o, e ) =>
                {
                    PositionMarker marker = o as PositionMarker;
                    marker.MarkerSceneNode.Position = ( double )e.NewValue;

                    // Handlers receive the marker as sender and null, not EventArgs.Empty, as the
                    // event data.
                    if( marker.PositionChanged != null )
                        marker.PositionChanged( marker, null );
				} ) );

		public static readonly DependencyProperty MinPositionProperty =
            DependencyProperty.Register( "MinPosition", typeof(double), typeof(PositionMarker),
			new PropertyMetadata( 0.0,
				( o, e ) =>
				{
				 } ) );

		public static readonly DependencyProperty MaxPositionProperty =
            DependencyProperty.Register( "MaxPosition", typeof(double), typeof(PositionMarker),
			new PropertyMetadata( 0.0,
                ( o, e ) =>
                {
                 } ) );

        /// <summary>
        /// Defaults to an empty string rather than null, so the node gets an empty caption until
        /// one is set.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(PositionMarker),
            new PropertyMetadata("",
                (o, e) =>
                {
                    (o as PositionMarker).MarkerSceneNode.Caption = (string)e.NewValue;
                }));

        /// <summary>
        /// The stream object the caller assigns is handed to the node as is, and Dispose disposes
        /// that same object, so the marker owns it once assigned.
        /// </summary>
        public static readonly DependencyProperty MarkerImageStreamProperty =
            DependencyProperty.Register("MarkerImageStream", typeof(Stream), typeof(PositionMarker),
            new PropertyMetadata(null, 
                (d, e) =>
                {
                    (d as PositionMarker).MarkerSceneNode.MarkerImageStream = (Stream)e.NewValue;
                }));

        /// <summary>
        /// The default is written as 0.0f because a dependency property's default must match its
        /// registered type exactly; a double 0.0 here would make registration throw.
        /// </summary>
        public static readonly DependencyProperty XOffsetProperty =
            DependencyProperty.Register("XOffset", typeof(float), typeof(PositionMarker),
            new PropertyMetadata(0.0f,
                (o, e) => { (o as PositionMarker).MarkerSceneNode.XOffset = (float)e.NewValue; }));

        public static readonly DependencyProperty YOffsetProperty =
            DependencyProperty.Register("YOffset", typeof(float), typeof(PositionMarker),
            new PropertyMetadata(0.0f,
                (o, e) => { (o as PositionMarker).MarkerSceneNode.YOffset = (float)e.NewValue; }));

        #endregion

        bool disposedValue = false; // To detect redundant calls
		#region Constructor
        public PositionMarker()
        {
        }

        /// <summary>
        /// The body runs once: a second call finds disposedValue set and does nothing, which also
        /// keeps base.Dispose from running twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                    if (MarkerImageStream != null)
                        MarkerImageStream.Dispose();
                    // Setting the property to null fires its change callback, which also clears
                    // the node's reference to the stream just disposed.
                    MarkerImageStream = null;

                disposedValue = true;
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Override Methods
        protected override HelixToolkit.Wpf.SharpDX.Model.Scene2D.SceneNode2D OnCreateSceneNode()
        {
            // The type made here is the one MarkerSceneNode and AssignDefaultValuesToSceneNode
            // cast to, so both must change together with it.
            return new SceneNode.PositionMarkerSceneNode2D(this);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Casts SceneNode with as; every property callback above writes through this accessor.
        /// </summary>
        PELLERIX.Chart.Helix.SceneNode.PositionMarkerSceneNode2D MarkerSceneNode { get { return SceneNode as PELLERIX.Chart.Helix.SceneNode.PositionMarkerSceneNode2D; } }

        public Series RelativeSeries
        {
            get { return (Series)GetValue(RelativeSeriesProperty); }
            set { SetValue(RelativeSeriesProperty, value); }
		}

		public Orientation Orientation
		{
			get { return ( Orientation )GetValue( OrientationProperty ); }
			set { SetValue( OrientationProperty, value ); }
        }

        public bool EditMode
        {
            get { return (bool)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        public double Position
		{
			get { return ( double )GetValue( PositionProperty ); }
			set { SetValue( PositionProperty, value ); }
        }

		public double MinPosition
		{
			get { return ( double )GetValue( MinPositionProperty ); }
			set { SetValue( MinPositionProperty, value ); }
        }

		public double MaxPosition
		{
			get { return ( double )GetValue( MaxPositionProperty ); }
			set { SetValue( MaxPositionProperty, value ); }
        }

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public Stream MarkerImageStream
        {
            get { return (Stream)GetValue(MarkerImageStreamProperty); }
            set { SetValue(MarkerImageStreamProperty, value); }
        }
        #endregion

        /// <summary>
        /// Raised only from the Position change callback, after the node holds the new value.
        /// </summary>
        public event EventHandler PositionChanged;

        public float XOffset
        {
            get { return (float)GetValue(XOffsetProperty); }
            set { SetValue(XOffsetProperty, value); }
        }

        public float YOffset
        {
            get { return (float)GetValue(YOffsetProperty); }
            set { SetValue(YOffsetProperty, value); }
        }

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

        /// <summary>
        /// The base assigns its own values first; then this marker's current values are copied, so
        /// a node set up after the properties were assigned starts out matching them.
        /// </summary>
        protected override void AssignDefaultValuesToSceneNode( HelixToolkit.Wpf.SharpDX.Model.Scene2D.SceneNode2D node )
        {
            base.AssignDefaultValuesToSceneNode( node );

            ( node as PELLERIX.Chart.Helix.SceneNode.PositionMarkerSceneNode2D ).RelativeSeries = this.RelativeSeries;
            ( node as PELLERIX.Chart.Helix.SceneNode.PositionMarkerSceneNode2D ).Orientation = ( this.Orientation ).ToD2DOrientation();
            ( node as PELLERIX.Chart.Helix.SceneNode.PositionMarkerSceneNode2D ).Position = this.Position;
            ( node as PELLERIX.Chart.Helix.SceneNode.PositionMarkerSceneNode2D ).Caption = this.Caption;
            ( node as PELLERIX.Chart.Helix.SceneNode.PositionMarkerSceneNode2D ).XOffset = this.XOffset;
            ( node as PELLERIX.Chart.Helix.SceneNode.PositionMarkerSceneNode2D ).YOffset = this.YOffset;
        }

        #endregion
    }
}
