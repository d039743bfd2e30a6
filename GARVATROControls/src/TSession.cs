/*
 * Wraps a TrainingSession for display and editing, passing most properties straight through to it
 * and deriving Name, DeviceName, Distance and Energy. The derived values look up the session's
 * device by RSID in the shared DeviceFactory list. Both the RSID parsing and the formulas depend
 * on ControlsModel.Instance.DataSourceType. Distance and Energy are recomputed on every read by
 * walking the session's TrainingLogs, so writes to Interval or Transmission change later results.
 */
using System;
using ZendaNix.ErgoStick;
using GARVATRO.Device;

namespace GARVATRO.Controls
{
    class TSession
    {
        /// <summary>
        /// Every property reads or writes this instance, so the setters change the wrapped
        /// TrainingSession itself, which Session also exposes.
        /// </summary>
        private TrainingSession _session;

        public TSession(TrainingSession ts)
        {
            _session = ts;
        }

        /// <summary>
        /// Returns the same localized text for every session, read from application resources; the
        /// cast throws if that resource holds a non-string value.
        /// </summary>
        public string Name
        {
            get
            {
                return (string)System.Windows.Application.Current.Resources[
                    $"ImportTraining_DefaultName"];
            }
        }
        
        public long ID
        {
            get { return _session.ID; }
            set { _session.ID = value; }
        }

        public int Interval
        {
            get { return _session.Interval; }
            set { _session.Interval = value; }
        }

        public int Starttime
        {
            get { return _session.Starttime; }
            set { _session.Starttime = value; }
        }

        public int Endtime
        {
            get { return _session.Endtime; }
            set { _session.Endtime = value; }
        }

        public double Transmission
        {
            get { return _session.Transmission; }
            set { _session.Transmission = value; }
        }

        public bool DeleteItem
        {
            get { return _session.DoDelete; }
        }

        public bool IsImported
        {
            get { return _session.IsImported; }
        }

        public double Distance           
        {
            get { return CalculateDistance(); }
        }

        public int Duration
        {
            get { return _session.Duration; }
        }

        public TimeSpan DurationSpan
        {
            get { return _session.DurationSpan; }
        }

        public DateTime StartDateTime
        {
            get { return _session.StartDateTime; }
        }

        public string DeviceCode
        {
            get { return _session.DeviceCode; }
            set { _session.DeviceCode = value; }
        }

        public string DeviceName
        {
            get {
                DeviceList.DeviceList deviceList = DeviceFactory.DeviceList;

                // For V2 Firmware examine the first part of DeviceCode,
                // this is the RSID. For all other Firmware versions the RSID
                // is the DeviceCode.
                if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
                {
                    // Stick V2 codes are split at the first space; a null code or one
                    // without a space is kept whole.
                    string dC = DeviceCode;
                    if (dC != null && dC.IndexOf(" ") >= 0)
                    {
                        dC = dC.Substring(0, dC.IndexOf(" "));
                    }
                    return deviceList.getDeviceByRSID(dC).DeviceName;
                }
                else
                {
                    // Other data sources look up the whole DeviceCode unchanged.
                    DeviceList.Device d = deviceList.getDeviceByRSID(DeviceCode);
                    return d.DeviceName; 
                }
             }
        }

        public double Energy
        {
            get { return CalculateEnergy(); }
        }

        public TrainingSession Session
        {
            get { return _session; }
        }

        private double CalculateDistance()
        {
            double distance = 0;
            // With no log entries, or for Stick V2 data, the session's stored Distance divided by
            // 1000 is used instead of summing the logs.
            if (_session.TrainingLogs.Count == 0 ||
                ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
            {
                return _session.Distance / 1000;
            }
            else
            {
                DeviceList.DeviceList deviceList = DeviceFactory.DeviceList;
                // A null or empty DeviceCode falls back to a fixed default RSID; a DeviceID of -1
                // or less skips the sum and leaves the distance at 0.
                DeviceList.Device d = deviceList.getDeviceByRSID(_session.DeviceCode == null ||
                    _session.DeviceCode == "" ? "SH1X" : _session.DeviceCode);
                if (d.DeviceID > -1)
                {
                    DeviceList.DeviceClass dc = deviceList.getClassByName(d.ClassName);

                    double transmission = Transmission / 60;
                    // For device types 3 and 5, the class's NormSpeed60RPM / 60 replaces the
                    // session Transmission as the per-RPM speed factor.
                    if (dc.DeviceTypeInt == 3 || dc.DeviceTypeInt == 5)
                    {
                        transmission = dc.NormSpeed60RPM / 60;
                    }
                    // Interval is scaled by 1/3,600,000 per log step, so an Interval of 1000 gives
                    // 1/3600.
                    double interval = Interval;
                    interval = interval / 1000;
                    interval = interval / 3600;
                    // Each entry except the last adds transmission * RPM * interval; with
                    // Transmission 120, RPM 60 and Interval 1000, one step adds 2 * 60 / 3600 ≈
                    // 0.033.
                    for (int j = 1; j < _session.TrainingLogs.Count; j++)
                    {
                        int rpm = _session.TrainingLogs[j - 1].RPM;
                        double current_speed = transmission * rpm;
                        distance += current_speed * interval;
                    }
                }
            }
            return distance;
        }

        private double CalculateEnergy()
        {
            double energy = 0;

            // As in DeviceName, Stick V2 codes are cut at the first space before the lookup.
            string dC = _session.DeviceCode;
            if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2 &&
                dC != null && dC.IndexOf(" ") >= 0)
            {
                dC = dC.Substring(0, dC.IndexOf(" "));
            } 

            DeviceList.DeviceList deviceList = DeviceFactory.DeviceList;
            // A null or empty code uses the same default RSID as CalculateDistance; a DeviceID of
            // -1 or less yields 0.
            DeviceList.Device d = deviceList.getDeviceByRSID(dC == null ||
                dC == "" ? "SH1X" : dC);
            if (d.DeviceID > -1)
            {
                double factor = d.KJFactor;
                // For Stick V2, the session's own Energy value replaces the device's KJFactor as
                // the per-power factor.
                if (ControlsModel.Instance.DataSourceType == DataSourceType.dstStickV2)
                {
                    factor = _session.Energy; 
                }

                // Here Interval is only divided by 1000, unlike the hour scaling in
                // CalculateDistance.
                double interval = Interval;
                interval = interval / 1000;
                for (int j = 1; j < _session.TrainingLogs.Count; j++)
                {
                    // Power is truncated to int before multiplying; for example, power 100.7 with
                    // factor 2 and Interval 1000 adds 200.
                    int power = (int)_session.TrainingLogs[j - 1].Power;

                    energy += power * factor * interval;
                }
            }

            // The total is divided by 1000, so that 200 becomes 0.2.
            return energy / 1000;
        }
    }
}
