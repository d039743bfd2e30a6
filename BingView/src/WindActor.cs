/*
 * Shows a screen-anchored image rotated to show the wind direction relative to the current view.
 * On each Update, after the base update, the camera yaw is turned into degrees and negated,
 * WindAngle is subtracted, and the result is wrapped once into positive range before it becomes
 * the image Rotation. Exceptions while reading the orientation are swallowed, which leaves the
 * last rotation.
 */
using Microsoft.MapPoint.Rendering3D.Steps.Actors;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.Scene;
using Microsoft.MapPoint.Geometry.VectorMath;
using System.Drawing;
using Microsoft.MapPoint.Binding;

namespace GARVATRO.BingView
{
   
    public class WindActor : ScreenImageActor
    {
       
        private Microsoft.MapPoint.Rendering3D.Host fhost;
        /// <summary>
        /// Used in degrees, since it is subtracted from the yaw after the conversion to degrees.
        /// </summary>
        private double windAngle;

        public double WindAngle
        {
            get{ return windAngle;}
            set { windAngle = value; }
        }

        public WindActor(Microsoft.MapPoint.Rendering3D.Host host, Bitmap bmp, Point position, Size size, BindingsSource source)
            : base(bmp, position, size, source)
        {
            // If the body does not finish, the finally block disposes the base actor.
            bool flag = false;
            try
            {
                fhost = host;
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public override void Update(SceneState sceneState)
        {
            double yaw;
            base.Update(sceneState);
            try
            {
                RollPitchYaw rollPitchYaw = fhost.Navigation.CameraLocalOrientation;
                yaw = rollPitchYaw.Yaw;
                yaw *= 57.29577951308232;
                yaw *= -1.0;
                // Example: camera yaw 0 and WindAngle 90 give -90, which the wrap below turns into
                // 270.
                yaw -=  windAngle;
                // Only one 360 is added, so a sum below -360 stays negative.
                if (yaw < 0.0)
                {
                    yaw += 360.0;
                }
                base.Rotation = yaw;
            }
            catch (System.Exception)
            {
            }
        }
    }
}
