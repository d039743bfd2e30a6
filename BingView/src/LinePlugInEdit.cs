using Microsoft.MapPoint.Binding;
using Microsoft.MapPoint.Geometry.VectorMath;
using Microsoft.MapPoint.Rendering3D;

namespace GARVATRO.BingView
{
    public partial class LinePlugIn
    {
        /// <summary>
        /// Drag of the selected point (bound while the plug-in holds focus): the point follows the
        /// surface hit under the pointer in the last frame, keeping its altitude; LineActorPoint
        /// then tells its line. Without a press over a point nothing moves.
        /// </summary>
        private bool MovePoint(EventData cause)
        {
            if (!movingPoint || selectedPoint == null)
            {
                return false;
            }
            if (Host.RenderEngine.PreviousSceneState.TryGetData(out Microsoft.MapPoint.Rendering3D.State.PointerIntersectionData data))
            {
                foreach (Ray3DIntersection hit in data.GetIntersections())
                {
                    if (hit.Tag is LineActorPoint)
                    {
                        continue;
                    }
                    selectedPoint.Position = new LatLonAlt(hit.Position);
                    break;
                }
            }
            return true;
        }
    }
}
