using System;
using GARVATRO.Database;
using System.Collections.Concurrent;
using Common = GARVATRO.Device.Common;
using DeviceDisplayType = GARVATRO.Device.Common.DeviceDisplayType;

namespace GARVATRO.Device
{
    /// <summary>
    /// This is a struct, so assigning it copies the scalar fields, but the copy shares the same
    /// ErgoOfs and ErgoAkt arrays.
    /// </summary>
    internal struct DriverData
    {
        //--laufende Daten--------------
        public TSteuerMode eSteuerMode;
        public TPassivMode ePassivMode;
        public Boolean bSteuerSteigung;
        public int KoppelSecStarttick;
        /// <summary>
        /// Derived from KoppelSecStarttick. It is the tick count elapsed since the previous query.
        /// </summary>
        public int KoppelSecWert;   // Anzahl Ticks, die seit der letzten Abfrage vergangen sind
        public int LastErgoZeit;   // Zeitpunkt, als das Ergometer das letzte mal angesteuert wurde
        public int Last2ErgoZeit;   // Zeitpunkt, als das Ergometer das letzte-letzte mal angesteuert wurde
        public int LastAbfrage;    // Zeitpunkt, als die Abfragefunktion das letzte mal aufgerufen wurde
        public Boolean bIsAktiv;      // true, wenn die Steuerung aktivert ist, false, wenn die Steuerung im Limit ist
        public Boolean bRecoveryMode;             // Beginn der Recovrey-Phase erkannt
        public int[] ErgoOfs;       // Verschiebung der Steuersoftware
        public int[] ErgoAkt;       // aktuelle Parameter für Kraft, Steigung oder Race; Puls, V1, V2, Trainings-Volumen, Trainings-Kalorien
        public int RecoveryKontrolle;           // Messwerte / ms
        public int RecoveryKontrolle0;          // Messwert (aktueller Messwert)
        /// <summary>
        /// Kept when a recovery phase starts and cleared only when the mode is left.
        /// locRecoveryZeit holds the currently stopped time separately.
        /// </summary>
        public int RecoveryZeit;                // eingestellte Recovery-Zeit (Sie wird am Anfang der Recovery nicht überschrieben, sondern nur gelöscht, wenn man den Modus verlässt)
        public int locRecoveryZeit;             // aktuell gestoppte Zeit
        public int LastRecoveryZeit;            // die gestoppte Zeit, die überig bleiben kann
        public int RecoveryLast2VorZeit;        // die vorher gemessene gestoppte Zeit, die überig bleiben kann
        public short RecoveryStartPuls;          // Startpuls der Recovery
        public short RecoveryEndPuls;            // Endpuls der Recovery
        public short FitnessNote;                 // der berechnete Punktewert einer Phase ()
        public short FitnessNotenArt;
        /// <summary>
        /// Use Create instead of default(DriverData) or new DriverData(). Those leave ErgoOfs and
        /// ErgoAkt null, and any indexing into them would throw.
        /// </summary>
        public static DriverData Create()
        {
            // Both arrays have 22 entries, so valid indices are 0 to 21. All other fields start at
            // zero or false.
            var data = new DriverData()
            {
                ErgoOfs = new int[22],
                ErgoAkt = new int[22]
            };
            return data;
        }

    }
}
