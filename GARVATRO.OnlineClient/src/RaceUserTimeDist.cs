using System;

namespace GARVATRO.OnlineClient
{
#if PCL_PELLERIX
    public struct RaceUserTimeDist
    {
        public double distance;
        public DateTime Time;
    }
#endif
}
