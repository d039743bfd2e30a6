/*
 * Pairs a frame number with a per-frame distance and a distance.
 */
namespace GARVATRO.RLV
{
	public struct FrameToDistance
	{
		public uint   FrameNumber;
		public float  DistancePerFrame;
		public float  Distance;
	}
}
