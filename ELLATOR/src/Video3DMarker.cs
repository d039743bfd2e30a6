/*
 * Builds two flat quads for a WPF 3D scene at a given point: a square marker textured with a
 * visual, and a name label above it. The constructor picks the marker visual and creates both
 * meshes empty. That visual is either a numbered user-design image file or a
 * PositionMarkerRenderer set up with an avatar or the user's stored picture. UpdateGeometry must
 * then be called, and again after Position or the camera direction changes, to place the corners
 * upright along world Z and oriented by the camera direction. An online avatar arrives later
 * through setAvatarImage, which applies it on the parent's dispatcher.
 */
using System;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;

using PELLERIX.Controls;
using GARVATRO.Controls;
using static GARVATRO.Device.Common;

namespace GARVATRO
{
    public class Video3DMarker
    {
        #region private fields
      
        private PositionMarkerRenderer pm;
        private OutlinedTextBlock nameText;
     

        private GeometryModel3D model;
        private GeometryModel3D modelText;
        private WMGeo.Point3D _position;
        private VideoPlayerControl _parent;
       
        #endregion
        /// <summary>
        /// Callback handed to getAvatar: the stream is decoded inside the queued action, so this
        /// returns before the image is applied, and the outer catch only covers a failing
        /// BeginInvoke call.
        /// </summary>
        void setAvatarImage(object data, MemoryStream ms)
        {
            try {
                _parent.ThreadDispatcher.BeginInvoke((Action)(() =>
                {
                    // Single() throws if the image has more than one frame; that exception and a
                    // decode error are raised inside the dispatched action and are caught here.
                    try {
                    WriteableBitmap bm = new WriteableBitmap(System.Windows.Media.Imaging.BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames.Single());
                    bm.Freeze();
                    pm.SetImage(bm);
                    model.Material = new System.Windows.Media.Media3D.DiffuseMaterial(new System.Windows.Media.VisualBrush(pm));
                    }
                    catch (Exception) { }
                }), new Object[] { });
            }
            catch (Exception) { } 
        }

        /// <summary>
        /// Overwritten by the constructor; the file name and the renderer both use this value plus
        /// one.
        /// </summary>
        int _number = 1;
        public Video3DMarker(VideoPlayerControl parent, int number, string name, WMGeo.Point3D initPos, long playerOnlineID, bool ownDriver, long teamID, DeviceType devType, string avatarFilename, GARVATRO.Database.User user)
        {
            _parent = parent;
            // Default sizes used by UpdateGeometry: with these, the marker square is 4 wide and 4
            // tall, floats 1 above the position, and the label is 2 tall.
            MarkerSize = 4.0;
            MarkerHeight = 1.0;
            TextHeight = 2.0;

            _position = initPos;
            _number = number;

            bool userDesigned = false;
            string userDesignPath = Path.Combine(GARVATROModel.Instance.DataModel.DataFolder, @"UserDesign\");
            //treadmill
            if (devType == DeviceType.SmartMillTreadmill9500 && GARVATROModel.Instance.Configuration.UserDesignTreadmill)
            {
                userDesigned = true;
                userDesignPath = Path.Combine(userDesignPath, "Treadmill");
            }
                //rowing
            else if (devType == DeviceType.SmartMillRower9500 && GARVATROModel.Instance.Configuration.UserDesignRower)
            {
                userDesigned = true;
                userDesignPath = Path.Combine(userDesignPath, "Rower");
            }
            else if (GARVATROModel.Instance.Configuration.UserDesign)
            {
                userDesigned = true;
            }
            Visual vis = null;

            if (userDesigned)
            {
                try
                {
                    string tmpFile;
                    // For number 0 this looks for position1_2d.tif in the chosen folder; a missing
                    // file or any error leaves vis null, so the default marker is built below.
                    tmpFile = Path.Combine(userDesignPath, "position" + (number + 1).ToString() + "_2d" + ".tif");
                    if (new FileInfo(tmpFile).Exists)
                    {
                        vis = new Image { Height = 128, Width=128, Source = new BitmapImage(new Uri(@tmpFile, UriKind.Absolute)) };
                    }
                }
                catch (Exception) { }
            }
            if (vis == null)
            {
                pm = new PositionMarkerRenderer();
                BitmapSource bms = null;
                
                // With an online ID and an avatar file name, the image is fetched through the
                // service and bms stays null here. Otherwise the user's stored ImageData is
                // decoded now, and a decode failure or a multi-frame image also leaves bms null.
                if (playerOnlineID>0 && !System.String.IsNullOrEmpty(avatarFilename))
                {
                    GARVATROModel.Instance.DataModel.Services.getAvatar(this, (int)playerOnlineID, 128, 128, avatarFilename, setAvatarImage);
                }
                else if (user != null)
                {
                    if (user.ImageData != null)
                    {
                        try {
                            MemoryStream ms = new MemoryStream(user.ImageData);
                            bms= (new WriteableBitmap(System.Windows.Media.Imaging.BitmapDecoder.Create(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames.Single()));
                            ms.Dispose();
                        }
                        catch (Exception) { }
                    }
                }           
             
                pm.InitAsVisual(number + 1, 128, 128, bms, false, ownDriver, teamID, devType);
                vis = pm;
            }
            model = new GeometryModel3D();
            model.Material = new System.Windows.Media.Media3D.DiffuseMaterial(new System.Windows.Media.VisualBrush(vis));
        
            // Both meshes start with no positions and render nothing until UpdateGeometry fills
            // them.
            model.Geometry = new MeshGeometry3D();
            nameText = new OutlinedTextBlock();
            nameText.Text = name;
            nameText.FontSize = 18;
            nameText.FontWeight = FontWeights.Bold;
            nameText.Fill = Brushes.White;
            nameText.Stroke = Brushes.Black;
            nameText.StrokeThickness = 1;

            modelText = new GeometryModel3D();
            modelText.Material = new System.Windows.Media.Media3D.DiffuseMaterial(new System.Windows.Media.VisualBrush(nameText));
            modelText.Geometry = new MeshGeometry3D();
		}

        #region public properties

        /// <summary>
        /// The same GeometryModel3D objects are kept for the marker's lifetime; UpdateGeometry
        /// replaces their mesh contents in place, so a reference taken once stays valid.
        /// </summary>
        public GeometryModel3D Model
        {
            get { return model; }
        }
        public GeometryModel3D ModelText
        {
            get { return modelText; }
        }
        public int Number
        {
            get { return this._number; }
        }
        public double MarkerSize { get; set; }
        public double TextHeight { get; set; }
        public double MarkerHeight { get; set; }

		#endregion

		#region public methods

		public void UpdateGeometry(WMGeo.Vector3D cameraView)
		{
			// create the marker
			double m = this.MarkerSize;
			// The difference is always (0, 0, -100), so after normalizing and negating, z is world
			// up (0, 0, 1) whatever the position, and the quads stand upright.
			WMGeo.Vector3D z = this._position - new WMGeo.Point3D(this._position.X, this._position.Y, this._position.Z + 100);
            z.normalize();
			z = -z;
			// x, formed from z and the camera direction with the ^ operator, is used as the width
			// axis of both quads.
			WMGeo.Vector3D x = z ^ cameraView;
			x.normalize();
			// With position (0,0,0), MarkerHeight 1, size 4 and x = (1,0,0): p0 = (-2,0,1), p1 =
			// (2,0,1), p2 = (2,0,5), p3 = (-2,0,5).
			WMGeo.Point3D p0 = this._position + z * this.MarkerHeight - x * m / 2;
			WMGeo.Point3D p1 = this._position + z * this.MarkerHeight + x * m / 2;
			WMGeo.Point3D p2 = this._position + z * (m + this.MarkerHeight) + x * m / 2;
			WMGeo.Point3D p3 = this._position + z * (m + this.MarkerHeight) - x * m / 2;
			Point3DCollection pos = new System.Windows.Media.Media3D.Point3DCollection();
            // Vertices go in as p3, p0, p1, p2 to match the texture coordinates below: p3 gets
            // (1,0) and p2 gets (0,0), so the image's top edge lies at the upper corners. The
            // triangle order sets the front side, since WPF draws no back faces without a
            // BackMaterial.
            pos.Add(new System.Windows.Media.Media3D.Point3D(p3.X, p3.Y, p3.Z));
			pos.Add(new System.Windows.Media.Media3D.Point3D(p0.X, p0.Y, p0.Z));
			pos.Add(new System.Windows.Media.Media3D.Point3D(p1.X, p1.Y, p1.Z));
            pos.Add(new System.Windows.Media.Media3D.Point3D(p2.X, p2.Y, p2.Z));
            (model.Geometry as MeshGeometry3D).Positions = pos;
            (model.Geometry as MeshGeometry3D).TriangleIndices = System.Windows.Media.Int32Collection.Parse("2 1 0 3 2 0");
            (model.Geometry as MeshGeometry3D).TextureCoordinates = System.Windows.Media.PointCollection.Parse("1,0 1,1 0,1 0,0");
			// create the text
			if (!nameText.IsMeasureValid)
				nameText.Measure(new System.Windows.Size(Double.MaxValue, Double.MaxValue));

			// Keeps the label's measured aspect ratio: a DesiredSize of 200 x 25 with TextHeight 2
			// gives w = 2 / 25 * 200 = 16.
			double w = this.TextHeight / nameText.DesiredSize.Height * nameText.DesiredSize.Width;
			// The label's bottom edge is at 2 * MarkerHeight + size, one MarkerHeight above the
			// marker's top; with the defaults that is 6, with the marker top at 5.
			p0 = this._position + z * (2 * this.MarkerHeight + m) - x * w / 2;
			p1 = this._position + z * (2 * this.MarkerHeight + m) + x * w / 2;
			p2 = this._position + z * (2 * this.MarkerHeight + m + this.TextHeight) + x * w / 2;
			p3 = this._position + z * (2 * this.MarkerHeight + m + this.TextHeight) - x * w / 2;
			pos = new System.Windows.Media.Media3D.Point3DCollection();
			pos.Add(new System.Windows.Media.Media3D.Point3D(p3.X, p3.Y, p3.Z));
			pos.Add(new System.Windows.Media.Media3D.Point3D(p0.X, p0.Y, p0.Z));
			pos.Add(new System.Windows.Media.Media3D.Point3D(p1.X, p1.Y, p1.Z));
            pos.Add(new System.Windows.Media.Media3D.Point3D(p2.X, p2.Y, p2.Z));
			(modelText.Geometry as MeshGeometry3D).Positions = pos;
			(modelText.Geometry as MeshGeometry3D).TriangleIndices = System.Windows.Media.Int32Collection.Parse("2 1 0 3 2 0");
			(modelText.Geometry as MeshGeometry3D).TextureCoordinates = System.Windows.Media.PointCollection.Parse("1,0 1,1 0,1 0,0");
		}

		#endregion

		#region public properties

		public WMGeo.Point3D Position
		{
			get { return this._position; }
			// Setting the position does not move the meshes; call UpdateGeometry afterwards.
			set { this._position = value; }
		}

		#endregion
	}

}
