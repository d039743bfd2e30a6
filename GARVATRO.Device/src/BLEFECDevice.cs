/*
 * Wraps a Bluetooth LE service so that FEC data pages can be sent to it. The constructor looks up
 * the data-in and data-out characteristics once, by their fixed UUIDs, and WriteFEC encodes a page
 * and writes it to data-out.
 */
using System;
using GARVATRO.Device.ANT;
using GARVATRO.Device.ANT.FEC;

namespace GARVATRO.Device
{
    public class BLEFECDevice : IDisposable
    {
        public static Guid DataInUUID = Guid.Parse("6e40fec2-b5a3-f393-e0a9-e50e24dcca9e");
        public static Guid DataOutUUID = Guid.Parse("6e40fec3-b5a3-f393-e0a9-e50e24dcca9e");

        IBLEServiceDevice _service;
        IBLECharacteristic _DataInCharacteristic;
        IBLECharacteristic _DataOutCharacteristic;

        public BLEFECDevice(IBLEServiceDevice service)
        {
            _service = service;

            _DataInCharacteristic = _service.GetCharacteristic(DataInUUID);
            _DataOutCharacteristic = _service.GetCharacteristic(DataOutUUID);
        }

        public void Dispose()
        {
            if (_service != null)
            {
                _service.Dispose();
            }
            _service = null;
        }

        /// <summary>
        /// Encodes the page, wraps the bytes with FECinBLE.EncodeRequest, and writes them without
        /// waiting for a response, so no delivery result comes back to the caller.
        /// </summary>
        public void WriteFEC(FECDataPage page)
        {
            DataOutCharacteristic.WriteWithoutResponse(FECinBLE.EncodeRequest(page.Encode()));
        }

        public IBLECharacteristic DataInCharacteristic
        {
            get { return _DataInCharacteristic; }
        }

        public IBLECharacteristic DataOutCharacteristic
        {
            get { return _DataOutCharacteristic; }
        }

    }
}
