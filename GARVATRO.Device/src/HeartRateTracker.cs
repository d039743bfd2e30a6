using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PELLERIX.CommonPCL;

namespace GARVATRO.Device
{
    /// <summary>
    /// Finds ANT+ heart rate belts and owns the trace channel the heart rate sensors log to.
    /// </summary>
    public class HeartRateTracker
    {
        private static HeartRateTracker instance;

        private ITraceChannel hrTracer;
        private bool abortANTSearch;

        /// <summary>
        /// How long a search listens for a belt.
        /// </summary>
        private const int ANTSearchTimeMS = 10000;

        public static HeartRateTracker Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new HeartRateTracker();
                }
                return instance;
            }
        }

        public static void Shutdown()
        {
            if (instance != null)
            {
                instance.AbortANTHeartRateSearch();
                instance = null;
            }
        }

        public ITraceChannel HRTracer
        {
            get
            {
                if (hrTracer == null)
                {
                    hrTracer = DeviceFactory.Platform.GetTraceChannel("HR");
                }
                return hrTracer;
            }
        }

        /// <summary>
        /// Opens a wildcard heart rate channel and waits until a belt sends data, the search time
        /// is over or the search is aborted. The belt found is named "ANT_" plus its device number.
        /// </summary>
        public async Task<List<HeartRateInfo>> GetANTHeartRateSensors()
        {
            abortANTSearch = false;
            return await Task.Run(() =>
            {
                List<HeartRateInfo> res = new List<HeartRateInfo>();
                IANTDevice ant = DeviceFactory.ConnectionInterfaces.CreateHRANTDevice(0);
                if (ant == null)
                {
                    return res;
                }
                try
                {
                    ant.Setup();
                    DateTime start = DateTime.UtcNow;
                    while (!abortANTSearch && !ant.Connected && ((DateTime.UtcNow - start).TotalMilliseconds < ANTSearchTimeMS))
                    {
                        DeviceFactory.Platform.Sleep(100);
                    }
                    if (ant.Connected && !abortANTSearch)
                    {
                        HeartRateInfo info = new HeartRateInfo();
                        info.ID = "ANT_" + ant.DeviceNumber.ToString();
                        info.Name = "ANT+ " + ant.DeviceNumber.ToString();
                        info.HardwareID = ant.DeviceNumber.ToString();
                        info.DeviceType = HeartRateDeviceType.AntPlus;
                        res.Add(info);
                    }
                }
                finally
                {
                    ant.Dispose();
                }
                return res;
            });
        }

        public void AbortANTHeartRateSearch()
        {
            abortANTSearch = true;
        }
    }
}
