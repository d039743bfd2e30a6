/*
 * Holds one program point as three float values, with no behavior.
 */
namespace GARVATRO.PGMF
{
    public struct ProgramDataPoint
    {
        public float DurationDistance;
        public float PulseSlopeWatts;
        public float RollingFriction;
    }
}
