/*
 * Turns the recorded points of one training into the figures a PWC report shows: a start power, an
 * average RPM, a 17-column table of minute and pulse values, and a mode name with five texts taken
 * from the application resources. All the work happens once, in the constructor. It first walks
 * the points to build a list of PWCLine steps. It then fills each table column by matching the
 * column's power value against those steps. Finally it picks the resource set that belongs to the
 * training's result mode. The properties hand out the stored results; only PrintDate is worked out
 * again on each read.
 */
using GARVATRO.Database;
using System;
using System.Collections.Generic;
using System.Windows;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Daten für einen PWC Test, die im Report angezeigt werden
    /// </summary>
    internal class ReportPWCData
    {
        /// <summary>
        /// PWC Punkt
        /// </summary>
        public class PWCLine
        {
            /// <summary>
            /// Leistung
            /// </summary>
            public int Power { get; set; }
            /// <summary>
            /// Zeit in Sekunden
            /// </summary>
            public int Time { get; set; }

            /// <summary>
            /// Pulsfrequenz
            /// </summary>
            public int Pulse { get; set; }
        }
        /// <summary>
        /// Content der Spalte 3
        /// </summary>
        string p1 = "";
        /// <summary>
        /// Content der Spalte 3
        /// </summary>
        string p2 = "";
        /// <summary>
        /// Content der Spalte 3
        /// </summary>
        string p3 = "";
        /// <summary>
        /// Content der Spalte 3
        /// </summary>
        string p4 = "";
        /// <summary>
        /// Content der Spalte 3
        /// </summary>
        string p5 = "";
        /// <summary>
        /// Workout
        /// </summary>
        private Database.Training _training;
        /// <summary>
        /// Pulsfrequenz zu den Minuten (17 Elemente)
        /// </summary>
        private List<string> minValues;
        /// <summary>
        /// Pulswerte für die Tabelle (17 Elemente)
        /// </summary>
        private List<string> pulseValues;
        /// <summary>
        /// Startleistung nach Ruhephase
        /// </summary>
        private double startPower;
        /// <summary>
        /// Durchschnittsdrehzahl während des PWC
        /// </summary>
        private double avRPM;
        /// <summary>
        /// Ergebnismodus
        /// </summary>
        private string resultMode;

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="training"></param>
        public ReportPWCData(GARVATRO.Database.Training training)
        {
            // The training must not be null. Its StepWidth is used as an integer divisor, so a
            // StepWidth of zero throws DivideByZeroException as soon as the first point is read.
            _training = training;
            // Verlauf ermitteln
            List<PWCLine> pwcData = new List<PWCLine>();
            // erster Punkt liegt noch in der Ruheperiode
            startPower = 0;
            // avRPM holds the sum of all RPM values while the loop runs and only becomes an
            // average after it.
            avRPM = 0;
            // power is the cumulative target power. It grows by StepHeight each time a new step is
            // reached and does not depend on the Power measured at that point.
            double power = 0;
            // lastStep is the index of the last step already recorded. Step 0 is the rest phase,
            // which the zero-power lines added below cover.
            int lastStep = 0;
            List<Database.TrainingData> points = _training.getPoints();
            for(var i=0; i<points.Count; i++)
            {
                // While every point read so far has a measured power below 10, each point adds a
                // line with power 0 and time 0. The first point that reaches 10 or more also adds
                // one before startPower closes this branch. The table uses only the first of these
                // lines, because the lookup below stops at the first match.
                if(startPower < 10)
                {
                    // startPower ends up as the first measured power of at least 10. If no point
                    // reaches 10, it is the last point's power; with no points it stays 0.
                    startPower = points[i].Power;
                    PWCLine pwcLine = new PWCLine();
                    pwcLine.Power = 0;
                    pwcLine.Time = 0;
                    pwcLine.Pulse = (int)points[i].Pulse;
                    pwcData.Add(pwcLine);
                }
                // Every point adds to the RPM sum, including the points of the rest phase.
                avRPM += points[i].RPM;
                // Zeit in Minuten 
                int timeInMinutes = points[i].PointInTime / 60;
                // Steps are counted in whole minutes: PointInTime in seconds is divided by 60 with
                // integer division, then by StepWidth. Example: with StepWidth 2, a point at 250 s
                // gives minute 4 and step 2.
                int actStep = timeInMinutes / _training.StepWidth;
                // A line is added only at the first point of a higher step. If the points jump
                // from step 1 straight to step 3, power still rises by a single StepHeight,
                // because it is raised once per recorded step and not once per step number.
                if(actStep > lastStep)
                {
                    power += _training.StepHeight;
                    PWCLine pwcLine = new PWCLine();
                    pwcLine.Power = (int)power;
                    pwcLine.Time = timeInMinutes;
                    pwcLine.Pulse = (int)points[i].Pulse;
                    pwcData.Add(pwcLine);
                    lastStep = actStep;
                }
            }
            // With no points this divides 0 by 0, and avRPM becomes NaN.
            avRPM /= (double)points.Count;
            minValues = new List<string>();
            pulseValues = new List<string>();
            // Builds 17 columns for the target powers 0, 25, ..., 400. Each column takes its time
            // and pulse from the first PWCLine whose power equals the column value exactly.
            for (int i= 0; i <= 16; i++)
            {
                int powerIndex = i * 25;
                int index = -1;
                // Index wird nicht unbedingt bei jeder Leistungsstufe angefahren (z.B. Lauf-PWC)
                for (int j = 0; j < pwcData.Count; j++)
                {
                    // Only exact matches count. With StepHeight 30, only the columns 0, 150 and
                    // 300 are filled, and no power above 400 ever reaches the table.
                    if (pwcData[j].Power == powerIndex)
                    {
                        index = j;
                        break;
                    }
                }
                // Columns without a match get empty strings, so both lists always hold 17 entries
                // and keep their column positions.
                if (index < 0)
                {
                    minValues.Add("");
                    pulseValues.Add("");
                }
                else
                {
                    // The D format writes the integer without decimals or group separators, for
                    // example 4 or 132.
                    minValues.Add(String.Format("{0:D}", pwcData[index].Time));
                    pulseValues.Add(String.Format("{0:D}", pwcData[index].Pulse));
                }
            }

            // Each result mode selects a name and five texts from the application resources under
            // its own key prefix. rm130 shares its branch with default, so any other mode value
            // also gets the PWC130 texts.
            switch(_training.ResultMode)
            {
                case GARVATRO.Database.Common.PWCResultMode.rm130:
                default:
                    resultMode = (string)Application.Current.Resources["PWCResult_PWC130_Name"];
                    p1 = (string)Application.Current.Resources["PWCResult_PWC130_1"];
                    p2 = (string)Application.Current.Resources["PWCResult_PWC130_2"];
                    p3 = (string)Application.Current.Resources["PWCResult_PWC130_3"];
                    p4 = (string)Application.Current.Resources["PWCResult_PWC130_4"];
                    p5 = (string)Application.Current.Resources["PWCResult_PWC130_5"];
                    break;
                case GARVATRO.Database.Common.PWCResultMode.rm150:
                    resultMode = (string)Application.Current.Resources["PWCResult_PWC150_Name"];
                    p1 = (string)Application.Current.Resources["PWCResult_PWC150_1"];
                    p2 = (string)Application.Current.Resources["PWCResult_PWC150_2"];
                    p3 = (string)Application.Current.Resources["PWCResult_PWC150_3"];
                    p4 = (string)Application.Current.Resources["PWCResult_PWC150_4"];
                    p5 = (string)Application.Current.Resources["PWCResult_PWC150_5"];
                    break;
                case GARVATRO.Database.Common.PWCResultMode.rm170:
                    resultMode = (string)Application.Current.Resources["PWCResult_PWC170_Name"];
                    p1 = (string)Application.Current.Resources["PWCResult_PWC170_1"];
                    p2 = (string)Application.Current.Resources["PWCResult_PWC170_2"];
                    p3 = (string)Application.Current.Resources["PWCResult_PWC170_3"];
                    p4 = (string)Application.Current.Resources["PWCResult_PWC170_4"];
                    p5 = (string)Application.Current.Resources["PWCResult_PWC170_5"];
                    break;
                case GARVATRO.Database.Common.PWCResultMode.rmAusbelastung:
                    resultMode = (string)Application.Current.Resources["PWCResult_PWCMax_Name"];
                    p1 = (string)Application.Current.Resources["PWCResult_PWCMax_1"];
                    p2 = (string)Application.Current.Resources["PWCResult_PWCMax_2"];
                    p3 = (string)Application.Current.Resources["PWCResult_PWCMax_3"];
                    p4 = (string)Application.Current.Resources["PWCResult_PWCMax_4"];
                    p5 = (string)Application.Current.Resources["PWCResult_PWCMax_5"];
                    break;

            }
        }

        /// <summary>
        /// MinuteValues and PulseValues have 17 entries each, one per 25-unit power column starting
        /// at 0. Columns without a matching step hold empty strings.
        /// </summary>
        public List<string> MinuteValues
        {
            get { return minValues; }
        }

        public List<string> PulseValues
        {
            get { return pulseValues; }
        }

        public Database.Training Training
        {
            get { return _training; }
        }

        public double StartPower
        {
            get { return startPower; }
        }
            
        /// <summary>
        /// AvRPM is the plain mean over all points, rest phase included.
        /// </summary>
        public double AvRPM
        {
            get { return avRPM; }
        }

        /// <summary>
        /// P1 to P5 return the five resource texts that the constructor selected for the result
        /// mode.
        /// </summary>
        public string P1
        {
            get { return p1; }
        }
        public string P2
        {
            get { return p2; }
        }
        public string P3
        {
            get { return p3; }
        }
        public string P4
        {
            get { return p4; }
        }
        public string P5
        {
            get { return p5; }
        }

        public string ResultMode
        {
            get { return resultMode; }
        }

        public DateTime PrintDate
        {
            // Returns the current time on every read, so two reads can differ; it is not the time
            // at which the data was built.
            get { return System.DateTime.Now; }
        }
    }
}
