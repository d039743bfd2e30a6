using System;
using System.Threading.Tasks;
using GARVATRO.Device.ANT.FEC;

namespace GARVATRO.Device.ANT
{
    /// <summary>
    /// Finds an ANT+ cadence sensor (as HeartRateTracker finds a belt): a wildcard cadence
    /// channel listens until a sensor sends, the search time is over or the search is aborted.
    /// The sensor's number is what an ANT trainer connects with as its cadence sensor.
    /// </summary>
    public class CADDevice
    {
        /// <summary>
        /// How long a search listens for a sensor.
        /// </summary>
        private const int ANTSearchTimeMS = 10000;

        private bool abortSearch;

        public bool FoundSensor { get; private set; }
        public ushort DeviceNumber { get; private set; }
        /// <summary>
        /// From the sensor's manufacturer page (page 2), when one came during the search.
        /// </summary>
        public Manufacturer? Manufacturer { get; private set; }

        public async Task GetANTCADSensors()
        {
            abortSearch = false;
            FoundSensor = false;
            Manufacturer = null;
            await Task.Run(() =>
            {
                IANTDevice ant = DeviceFactory.ConnectionInterfaces.CreateCADANTDevice(0);
                if (ant == null)
                {
                    return;
                }
                try
                {
                    ant.DataIn += dataIn;
                    ant.Setup();
                    DateTime start = DateTime.UtcNow;
                    while (!abortSearch && !ant.Connected && ((DateTime.UtcNow - start).TotalMilliseconds < ANTSearchTimeMS))
                    {
                        DeviceFactory.Platform.Sleep(100);
                    }
                    if (ant.Connected && !abortSearch)
                    {
                        DeviceNumber = ant.DeviceNumber;
                        FoundSensor = true;
                    }
                }
                finally
                {
                    ant.DataIn -= dataIn;
                    ant.Dispose();
                }
            });
        }

        private void dataIn(byte[] data)
        {
            // bit 7 of the page number is the page change toggle
            if (data != null && data.Length >= 2 && (data[0] & 0x7F) == 2)
            {
                if (Enum.IsDefined(typeof(Manufacturer), (int)data[1]))
                    Manufacturer = (Manufacturer)(int)data[1];
            }
        }

        public void AbortANTCADSearch()
        {
            abortSearch = true;
        }
    }
}
