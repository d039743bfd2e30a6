// Stand-in for a real training device (ergometer, treadmill, rower, cross trainer) on a serial
// port. It answers the text protocol that GARVATRO.Device's PivotObject speaks: one command line
// in, one reply line out. Every reply is computed from the commands it got before (a power set
// with PW is the power ST reports) and from what the person on it does (cadence, pulse, starting
// the belt), with distance, energy and time running on while it is in command mode and moving.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Stubs.Ergometer
{
    public enum ErgometerKind
    {
        Ergometer,
        Treadmill,
        Rower,
        CrossTrainer
    }

    public class SimulatedErgometer
    {
        private readonly object sync = new object();
        private readonly List<string> received = new List<string>();
        private readonly List<short> program = new List<short>();
        private bool inCommandMode;
        private bool inProgramWrite;
        private int power;
        private int speed;
        private int incline;
        private int pitch = 11;
        private int strokes;
        private double distance;
        private double energy;
        private double seconds;
        private DateTime lastUpdate = DateTime.UtcNow;

        public SimulatedErgometer(ErgometerKind kind, string id, string ve, string ki, string ca, string sn)
        {
            Kind = kind;
            ID = id;
            VE = ve;
            KI = ki;
            CA = ca;
            SN = sn;
            power = 25;
        }

        public ErgometerKind Kind { get; private set; }
        public string ID { get; private set; }
        public string VE { get; private set; }
        public string KI { get; private set; }
        public string CA { get; private set; }
        public string SN { get; private set; }

        /// <summary>
        /// Cadence of the person on it (rpm, strokes or strides per minute).
        /// </summary>
        public int Rpm { get; set; }

        /// <summary>
        /// Heart rate of the person on it.
        /// </summary>
        public int Pulse { get; set; }

        /// <summary>
        /// How many times faster than real time the device's clock runs (1 = real time).
        /// </summary>
        public double TimeFactor { get; set; } = 1;

        /// <summary>
        /// Bits of the keys held down, answered to KR.
        /// </summary>
        public int Keys { get; set; }

        /// <summary>
        /// Start key of a treadmill: the belt starts at 1 km/h.
        /// </summary>
        public void StartBelt()
        {
            lock (sync)
            {
                if (speed == 0)
                    speed = 10;
            }
        }

        public bool InCommandMode { get { lock (sync) return inCommandMode; } }
        /// <summary>
        /// Power (W) or brake level set by PW.
        /// </summary>
        public int Power { get { lock (sync) return power; } }
        /// <summary>
        /// Belt speed in tenths of km/h set by PS (or the start key).
        /// </summary>
        public int Speed { get { lock (sync) return speed; } }
        /// <summary>
        /// Treadmill incline in percent set by PI.
        /// </summary>
        public int Incline { get { lock (sync) return incline; } }
        public double Distance { get { lock (sync) { update(); return distance; } } }
        public double Energy { get { lock (sync) { update(); return energy; } } }
        public List<short> Program { get { lock (sync) return new List<short>(program); } }

        /// <summary>
        /// Every command line received, in order.
        /// </summary>
        public List<string> Received { get { lock (sync) return new List<string>(received); } }

        private bool moving
        {
            get { return (Kind == ErgometerKind.Treadmill) ? (speed > 0) : (Rpm > 0); }
        }

        private double speedKmh
        {
            get { return (Kind == ErgometerKind.Treadmill) ? speed / 10.0 : Rpm / 60.0 * 21.3; }
        }

        private int actualPower
        {
            get { return (Kind == ErgometerKind.Treadmill || Rpm == 0) ? 0 : power; }
        }

        /// <summary>
        /// Lets time, distance, energy and strokes run on since the last command.
        /// </summary>
        private void update()
        {
            DateTime now = DateTime.UtcNow;
            double dt = (now - lastUpdate).TotalSeconds * TimeFactor;
            lastUpdate = now;
            if (inCommandMode && moving)
            {
                seconds += dt;
                distance += speedKmh / 3.6 * dt;
                energy += ((Kind == ErgometerKind.Treadmill) ? 70.0 * speedKmh : actualPower) * dt;
                if (Kind == ErgometerKind.Rower)
                    strokes = (int)(seconds * Rpm / 60.0);
            }
        }

        private string time()
        {
            int total = (int)seconds;
            return (total / 60).ToString("D2") + ":" + (total % 60).ToString("D2");
        }

        /// <summary>
        /// Status line: pulse, rpm, speed, distance, power, energy, mm:ss, actual power; a treadmill
        /// answers pulse, speed, distance, incline, energy, mm:ss, actual speed, actual incline.
        /// </summary>
        private string status()
        {
            if (Kind == ErgometerKind.Treadmill)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0:D3}\t{1:D3}\t{2:D3}\t{3}\t{4:D4}\t{5}\t{6:D3}\t{7}",
                    Pulse, speed, (int)(distance / 10), incline, (int)(energy / 1000), time(), speed, incline);
            }
            return string.Format(CultureInfo.InvariantCulture, "{0:D3}\t{1:D3}\t{2:D3}\t{3:D3}\t{4:D3}\t{5:D4}\t{6}\t{7:D3}",
                Pulse, Rpm, (int)Math.Round(speedKmh * 10), (int)(distance / 100), power, (int)(energy / 1000), time(), actualPower);
        }

        private static bool argument(string command, out int value)
        {
            return int.TryParse(command.Substring(2).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Answers one command line; the reply has no line end.
        /// </summary>
        public string Process(string command)
        {
            lock (sync)
            {
                received.Add(command);
                update();
                string cmd = command.Trim().ToUpperInvariant();
                int value;
                if (inProgramWrite)
                {
                    if (cmd == "CL")
                    {
                        inProgramWrite = false;
                        return "ACK";
                    }
                    if (short.TryParse(cmd, NumberStyles.Integer, CultureInfo.InvariantCulture, out short step))
                    {
                        program.Add(step);
                        return "ACK";
                    }
                    inProgramWrite = false;
                    return "ERROR";
                }
                if (cmd.Length < 2)
                    return "ERROR";
                switch (cmd.Substring(0, 2))
                {
                    case "ID": return ID;
                    case "VE": return VE;
                    case "KI": return KI;
                    case "CA": return CA;
                    case "SN": return SN;
                    case "CM":
                        inCommandMode = true;
                        return "ACK";
                    case "RS":
                        inCommandMode = false;
                        power = 25;
                        speed = 0;
                        incline = 0;
                        distance = 0;
                        energy = 0;
                        seconds = 0;
                        strokes = 0;
                        return "ACK";
                    case "BR":
                    case "SP":
                    case "LB":
                    case "RC":
                        return "ACK";
                    case "KR":
                        return Keys.ToString(CultureInfo.InvariantCulture);
                    case "ST":
                        return status();
                    case "PW":
                        if (Kind == ErgometerKind.Treadmill)
                            return "ERROR";
                        if (inCommandMode && argument(cmd, out value))
                            power = value;
                        return status();
                    case "PS":
                        if (Kind != ErgometerKind.Treadmill)
                            return "ERROR";
                        if (inCommandMode && argument(cmd, out value))
                            speed = value;
                        return status();
                    case "PI":
                        if (Kind != ErgometerKind.Treadmill)
                            return "ERROR";
                        if (inCommandMode && argument(cmd, out value))
                            incline = value;
                        return status();
                    case "PH":
                        if (Kind != ErgometerKind.CrossTrainer)
                            return "ERROR";
                        if (inCommandMode && argument(cmd, out value))
                            pitch = value;
                        return string.Format(CultureInfo.InvariantCulture, "0\t0\t0\t0\t{0}\t{0}\t0\t0", pitch);
                    case "ES":
                        if (cmd == "ES1" && Kind != ErgometerKind.Treadmill)
                            return "0\t0\t0\t111";
                        if (cmd == "ES3" && Kind == ErgometerKind.Rower)
                            return string.Format(CultureInfo.InvariantCulture, "{0:D3}\t{1:D3}\t{2:D3}\t{3:D4}\t{4}\t{5:D3}\t{6:D4}\t{7:D3}\t{8:D3}",
                                Pulse, Rpm, (int)(distance / 10), (int)(energy / 1000), time(), actualPower, strokes, actualPower, power);
                        return "ERROR";
                    case "CP":
                        if (!inCommandMode)
                            return "ERROR";
                        program.Clear();
                        inProgramWrite = true;
                        return "ACK";
                    case "RP":
                        return (program.Count > 0) ? string.Join("\t", program.Select(p => p.ToString(CultureInfo.InvariantCulture))) : "0";
                    default:
                        return "ERROR";
                }
            }
        }
    }
}
