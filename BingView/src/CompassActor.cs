/*
 * Shows a screen-anchored image that turns with the camera heading, so the bitmap works as a
 * compass. On each Update the base actor updates first. The host's camera yaw is then converted
 * from radians to degrees, negated and wrapped once into positive range before it becomes the
 * image Rotation. Any exception while reading the orientation is swallowed, which leaves the
 * previous rotation in place.
 */
using Microsoft.MapPoint.Rendering3D.Steps.Actors;
using Microsoft.MapPoint.Rendering3D;
using Microsoft.MapPoint.Rendering3D.Scene;
using Microsoft.MapPoint.Geometry.VectorMath;
using System.Drawing;
using Microsoft.MapPoint.Binding;


namespace GARVATRO.BingView
{
    public class CompassActor : ScreenImageActor
    {
        private Microsoft.MapPoint.Rendering3D.Host fhost;

        public CompassActor(Microsoft.MapPoint.Rendering3D.Host host, Bitmap bmp, Point position, Size size, BindingsSource source)
            : base(bmp, position, size, source)
        {
            // If the body does not reach the end of the try block, the finally block disposes the
            // base actor so it does not keep holding its image.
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
            base.Update(sceneState);
            try
            {
                double yaw;
                RollPitchYaw rollPitchYaw = fhost.Navigation.CameraLocalOrientation;
                yaw = rollPitchYaw.Yaw;
                // This multiplies by 180/π to turn radians into degrees, then the sign is flipped
                // so the image turns against the camera. Example: a yaw of π/2 gives 90, then -90.
                yaw *= 57.29577951308232;
                yaw *= -1.0;
                // A single +360 maps -90 to 270; a value below -360 would still be negative after
                // this step.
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
