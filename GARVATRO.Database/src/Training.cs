/*
 * Keeps one training session as an in-memory record and stores it in the Training table through
 * the DB object. Measurement points, continue markers, cool-down values, the notice and the IPN
 * result are read and written through DB calls keyed by the training's fid. The class converts to
 * and from XML, which can be cut down with minimizeData, and to and from a nested binary message.
 * fromXml writes its results straight into the database, while fromBinary keeps the lists in
 * memory until importTraining saves them. Statistics and pulse-area times are loaded lazily with
 * SQL while the shared ConnectionMutex is held, and each instance caches them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using PELLERIX.BinaryPCL;
using PELLERIX.CommonPCL;
using PELLERIX.DAL;

namespace GARVATRO.Database {
    /// <summary>
    /// fid stays -1 until DB.newTraining assigns a row. Valid, the equality operators and every
    /// child-list query (points, continues, cool-down) depend on that value, so an unsaved instance
    /// has no children it can reach through the database.
    /// </summary>
    public class Training : QueueObject {
        internal const string TableName = "Training";
        /// <summary>
        /// The static constructor fills this once, with one entry per column of the Training table.
        /// A new persisted field needs an entry here, a binding in update, and matching code in
        /// copyFrom and in both serialisers.
        /// </summary>
        internal static List<DBTableColumn> Columns;

        // Copy data from another training
        private void copyFrom(Training training) {
            // Copies the persisted values and the cached statistics flag and object from the
            // source. It does not touch _db, fnotice, fipn, ftrack, the pulse-area cache or the
            // imported lists, so in a copy fipn and ftrack stay null unless set later and the
            // pulse-area times are queried again. A field added to the class must be added here,
            // or copies silently fall back to the type default.
            statsLoaded = training.statsLoaded;
            stats = training.stats;
            fcreated = training.fcreated;
            fcreatedUTC = training.fcreatedUTC;
            fdistance = training.fdistance;
            fduration = training.fduration;
            fenergyuse = training.fenergyuse;
            fstrokes = training.fstrokes;
            fid = training.fid;
            fguid = training.fguid;
            fsyncVersion = training.fsyncVersion;
            fname = training.fname;
            pid = training.pid;
            fdeviceid = training.fdeviceid;
            fcourseid = training.fcourseid;
            fcourseType = training.fcourseType;
            withPWC = training.withPWC;
            stepHeight = training.stepHeight;
            stepWidth = training.stepWidth;
            targetPulse = training.targetPulse;
            maxPulse = training.maxPulse;
            resultMode = training.resultMode;
            pwcResult = training.pwcResult;
            userWeight = training.userWeight;
            userAge = training.userAge;
            realCalc = training.realCalc;
            powerFactor = training.powerFactor;
            useGeoCoord = training.useGeoCoord;
            fgearSet = training.fgearSet;
            useAutoPower = training.useAutoPower;
            fRecAvail = training.fRecAvail;
            fRecNote = training.fRecNote;
            fRecStart = training.fRecStart;
            fRecEnd = training.fRecEnd;
            fRecDiff = training.fRecDiff;
            _raceDatabaseID = training._raceDatabaseID;
            fstartPosition = training.fstartPosition;
            ftargetPosition = training.ftargetPosition;
            withIPN = training.withIPN;
            _softwareVersion = training._softwareVersion;
            fuploadedToKettFit = training.fuploadedToKettFit;
            fdeviceKI = training.fdeviceKI;
            fdeviceCA = training.fdeviceCA;
            fdeviceSN = training.fdeviceSN;
            fdeviceVE = training.fdeviceVE;
            functionalThresholdPower = training.FunctionalThresholdPower;
            FunctionalThresholdPowerTest = training.FunctionalThresholdPowerTest;
            rlvSpeedFactor = training.rlvSpeedFactor;
            headwindDirection = training.headwindDirection;
            headwindSpeed = training.headwindSpeed;
            routeStartPointID = training.routeStartPointID;
            RouteEndPointID = training.RouteEndPointID;
        }

        /// <summary>
        /// Binds to the shared DB.Instance. -1 marks fid, pid, device, positions, route points and
        /// headwind as unset. A fresh GUID is drawn, so every new object has its own identifier
        /// even before it is stored. Unlike the DB overload, the IPN result is created here without
        /// a database.
        /// </summary>
        public Training() {
            _db = DB.Instance;
            fid = -1;
            fguid = Guid.NewGuid().ToString();
            fsyncVersion = 0;
            fdistance = 0;
            fduration = 0;
            fenergyuse = 0;
            fstrokes = 0;
            pid = -1;
            fdeviceid = -1;
            fcourseType = Common.CourseType.ctFitness;
            withPWC = false;
            ftrack = null;
            stepHeight = 0;
            stepWidth = 0;
            targetPulse = 0;
            maxPulse = 0;
            resultMode = Common.PWCResultMode.rm130;
            pwcResult = 0;
            userAge = 0;
            userWeight = 0;
            fRecAvail = false;
            fRecNote = 0;
            fRecStart = 0;
            fRecEnd = 0;
            fRecDiff = 0;
            realCalc = false;
            useAutoPower = false;
            // A power factor of 20 is the starting value for a new training. The PowerFactor
            // column itself has no default, so this value only reaches the database through
            // update.
            powerFactor = 20;
            statsLoaded = false;
            useGeoCoord = true;
            fstartPosition = -1;
            ftargetPosition = -1;
            fnotice = new TrainingNotice();
            fgearSet = Common.GearSet.gsRennrad;
            fipn = new IPNTestResult();
            withIPN = false;
            _softwareVersion = DB.SOFTWARE_VERSION;
            fuploadedToKettFit = false;
            fdeviceKI = "";
            fdeviceCA = "";
            fdeviceSN = "";
            fdeviceVE = 0;
            FunctionalThresholdPower = 0;
            FunctionalThresholdPowerTest = false;
            // The RLV speed factor 1 and the -1 values for headwind and route points below equal
            // the column defaults declared in the static constructor.
            rlvSpeedFactor = 1;
            headwindSpeed = -1;
            headwindDirection = -1;
            routeStartPointID = -1;
            routeEndPointID = -1;
        }

        /// <summary>
        /// Sets the same defaults as the parameterless constructor, but uses the given database for
        /// all later calls and passes it on to the IPN result.
        /// </summary>
        public Training(DB database) {
            _db = database;
            fid = -1;
            fguid = Guid.NewGuid().ToString();
            fsyncVersion = 0;
            fdistance = 0;
            fduration = 0;
            fenergyuse = 0;
            fstrokes = 0;
            pid = -1;
            fdeviceid = -1;
            fcourseType = Common.CourseType.ctFitness;
            withPWC = false;
            stepHeight = 0;
            stepWidth = 0;
            targetPulse = 0;
            maxPulse = 0;
            resultMode = Common.PWCResultMode.rm130;
            pwcResult = 0;
            userAge = 0;
            userWeight = 0;
            fRecAvail = false;
            fRecNote = 0;
            fRecStart = 0;
            fRecEnd = 0;
            fRecDiff = 0;
            realCalc = false;
            useAutoPower = false;
            powerFactor = 20;
            statsLoaded = false;
            useGeoCoord = true;
            fstartPosition = -1;
            ftargetPosition = -1;
            fnotice = new TrainingNotice();
            ftrack = null;
            fgearSet = Common.GearSet.gsRennrad;
            fipn = new IPNTestResult(_db);
            withIPN = false;
            _softwareVersion = DB.SOFTWARE_VERSION;
            fuploadedToKettFit = false;
            fdeviceKI = "";
            fdeviceCA = "";
            fdeviceSN = "";
            fdeviceVE = 0;
            FunctionalThresholdPower = 0;
            FunctionalThresholdPowerTest = false;
            rlvSpeedFactor = 1;
            headwindSpeed = -1;
            headwindDirection = -1;
            routeStartPointID = -1;
            routeEndPointID = -1;
        }

        /// <summary>
        /// Keeps the source's database, so the copy reads and writes the same store under the same
        /// fid. The notice is not shared: the copy gets its own new TrainingNotice.
        /// </summary>
        public Training(Training training) {
            _db = training._db;
            copyFrom(training);
            fnotice = new TrainingNotice();
        }

        /// <summary>
        /// Works like the copy constructor above, but binds the copy to another database. Later
        /// getPoints, update and delete calls then go to that database, still using the copied fid.
        /// </summary>
        public Training(Training training, DB database) {
            _db = database;
            copyFrom(training);
            fnotice = new TrainingNotice();
        }

        /*
         * Lets the training save its data to XML
         * 
         * @param writer - XML Writer
         */

        public void toXml(XmlWriter writer) {
            // Full export, with every optional element written.
            toXml(writer, false);
        }

        public void toXml(XmlWriter writer, bool minimizeData) {
            // '.' is set as the decimal separator so that exported numbers do not depend on the
            // machine's locale and parse back with the XmlReader ReadElementContentAsDouble calls
            // in fromXml.
            NumberFormatInfo format = new NumberFormatInfo();
            format.NumberDecimalSeparator = ".";

            writer.WriteElementString("GUID", GUID);
            // Both dates use a fixed pattern with no offset: Created holds local time and
            // CreatedUTC holds UTC. fromXml rebuilds the UTC value from Created only when
            // CreatedUTC is missing or empty.
            writer.WriteElementString("Created", Created.ToString("yyyy-MM-dd HH:mm:ss"));
            writer.WriteElementString("CreatedUTC", CreatedUTC.ToString("yyyy-MM-dd HH:mm:ss"));
            // F5 keeps five decimals, so 12.3456789 is written as "12.34568".
            writer.WriteElementString("Distance", Distance.ToString("F5", format));
            writer.WriteElementString("Duration", Duration.ToString(format));
            // Minimized exports round energy to whole units: 123.456 becomes "123" instead of
            // "123.46".
            writer.WriteElementString("EnergyUse", EnergyUse.ToString(minimizeData ? "F0" : "F2", format));
            writer.WriteElementString("Strokes", Strokes.ToString(format));
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("DeviceID", DeviceID.ToString(format));
            writer.WriteElementString("CourseID", CourseID);

            // Extra course info
            Track t = Course;
            // The Course getter may return a placeholder track for a course id that has no stored
            // track, so a non-empty CourseID always produces a Track element. A CourseID that is
            // not numeric throws in Convert.ToInt64 inside that getter.
            if (t != null) {
                writer.WriteStartElement("Track");
                writer.WriteAttributeString("GUID", t.GUID);
                writer.WriteAttributeString("Name", t.Name);
                // The length is divided by 1000 and written with five decimals, so 12345 becomes
                // "12.34500".
                writer.WriteAttributeString("Length", (t.Length / 1000.0).ToString("F5", format));
                if (t.HasRLV) {
                    writer.WriteAttributeString("RLV", t.RLVVideoName);
                }
                writer.WriteEndElement();
            }

            // Enums are written as their integer values, and fromXml casts them back. Renumbering
            // members of Common.CourseType, PWCResultMode or GearSet therefore changes what
            // existing exports mean.
            writer.WriteElementString("CourseType", ((int)CourseType).ToString(format));
            // bool.ToString writes "True" or "False". fromXml reads these flags back through
            // Common.StringToBool.
            writer.WriteElementString("WithPWC", WithPWC.ToString());
            // In a full export the PWC block is always written. In a minimized export it appears
            // only when WithPWC is true, so a reader must accept its absence.
            if (!minimizeData || WithPWC) {
                writer.WriteElementString("StepHeight", StepHeight.ToString(format));
                writer.WriteElementString("StepWidth", StepWidth.ToString(format));
                writer.WriteElementString("TargetPulse", TargetPulse.ToString(format));
                writer.WriteElementString("MaxPulse", MaxPulse.ToString(format));
                writer.WriteElementString("ResultMode", ((int)ResultMode).ToString(format));
                writer.WriteElementString("PWCResult", PWCResult.ToString(format));
            }

            writer.WriteElementString("UserWeight", UserWeight.ToString(format));
            writer.WriteElementString("UserAge", UserAge.ToString(format));

            // Recovery values
            writer.WriteElementString("RecoveryAvailable", HasRecoveryValues.ToString());
            // The recovery values follow the same rule as the PWC block: they are always present
            // in full exports, and in minimized ones only when HasRecoveryValues is true.
            if (!minimizeData || HasRecoveryValues) {
                writer.WriteElementString("RecoveryStartPulse", RecoveryStart.ToString(format));
                writer.WriteElementString("RecoveryEndPulse", RecoveryEnd.ToString(format));
                writer.WriteElementString("RecoveryDifference", RecoveryDiff.ToString(format));
                writer.WriteElementString("RecoveryNote", RecoveryNote.ToString(format));
            }
            // Pro
            if (!minimizeData || CourseType == Common.CourseType.ctHeightProfile || CourseType == Common.CourseType.ctHeightProfile2 || CourseType == Common.CourseType.ctRouteNetwork) {
                // In minimized output, realistic calculation and power factor are kept only for
                // the height-profile, height-profile-2 and route-network course types. The same
                // three types gate the headwind, gear-set and auto-power elements below.
                writer.WriteElementString("realisticCalculation", RealisticCalculation.ToString());
                writer.WriteElementString("PowerFactor", PowerFactor.ToString(format));
            }
            // Headwind values are written only for the three route-based course types, even in a
            // full export, so a fitness training's headwind settings do not travel through XML.
            if (CourseType == Common.CourseType.ctHeightProfile || CourseType == Common.CourseType.ctHeightProfile2 || CourseType == Common.CourseType.ctRouteNetwork) {
                writer.WriteElementString("HeadwindSpeed", headwindSpeed.ToString(format));
                writer.WriteElementString("HeadwindDirection", HeadwindDirection.ToString(format));
            }
            if (!minimizeData) writer.WriteElementString("UseGeoCoord", UseGeoCoord.ToString());
            if (!minimizeData || CourseType == Common.CourseType.ctHeightProfile || CourseType == Common.CourseType.ctHeightProfile2 ||
               CourseType == Common.CourseType.ctRouteNetwork) {
                writer.WriteElementString("GearSet", ((int)GearSet).ToString(format));
                writer.WriteElementString("UseAutoPower", UseAutoPower.ToString());
            }
            if (!minimizeData) writer.WriteElementString("RaceDatabaseID", _raceDatabaseID.ToString());
            writer.WriteElementString("Notice", Notice);
            // Start and target positions are written in both modes; -1 means unset, as the
            // constructors set it.
            writer.WriteElementString("StartPosition", StartPosition.ToString(format));
            writer.WriteElementString("TargetPosition", TargetPosition.ToString(format));
            // Route start and end point ids are written only for route-network trainings; the
            // binary format uses the same condition.
            if (CourseType == Common.CourseType.ctRouteNetwork) {
                writer.WriteElementString("RouteStartPointID", RouteStartPointID.ToString());
                writer.WriteElementString("RouteEndPointID", RouteEndPointID.ToString());
            }
            writer.WriteElementString("WithIPN", WithIPN.ToString());
            writer.WriteElementString("SoftwareVersion", SoftwareVersion.ToString());
            if (!minimizeData) writer.WriteElementString("UploadedToKettFit", fuploadedToKettFit.ToString());
            // In minimized exports the device strings are left out when empty, and DeviceVE when
            // it is zero. In full exports all four are always written.
            if (!minimizeData || fdeviceKI != "") writer.WriteElementString("DeviceKI", fdeviceKI);
            if (!minimizeData || fdeviceCA != "") writer.WriteElementString("DeviceCA", fdeviceCA);
            if (!minimizeData || fdeviceSN != "") writer.WriteElementString("DeviceSN", fdeviceSN);
            if (!minimizeData || fdeviceVE != 0) writer.WriteElementString("DeviceVE", fdeviceVE.ToString());
            writer.WriteElementString("FunctionalThresholdPower", FunctionalThresholdPower.ToString());
            writer.WriteElementString("FunctionalThresholdPowerTest", FunctionalThresholdPowerTest.ToString());
            // F1 keeps one decimal, so a factor of 0.75 is exported as "0.8".
            writer.WriteElementString("RLVSpeedFactor", rlvSpeedFactor.ToString("F1", format));

            List<TrainingData> points = getPoints();
            // Starting at -1 lets a first point whose PointInTime is 0 pass the check below.
            int lastPointInTime = -1;
            for (int i = 0; i < points.Count; i++) {
                // In minimized mode a point is written only when its PointInTime is greater than
                // that of the last point written. For example, times 0, 1, 1, 2, 1 write the
                // points at 0, 1 and 2. A full export writes every point in the order getPoints
                // returns them.
                if (!minimizeData || points[i].PointInTime > lastPointInTime) {
                    writer.WriteStartElement("TrainingData");
                    points[i].toXml(writer, minimizeData, this);
                    writer.WriteEndElement();
                    lastPointInTime = points[i].PointInTime;
                }
            }

            // Continue and cool-down entries are never filtered, in either mode.
            List<ContinuedTraining> cont = getContinues();
            for (int i = 0; i < cont.Count; i++) {
                writer.WriteStartElement("ContinuedTraining");
                cont[i].toXml(writer);
                writer.WriteEndElement();
            }

            List<TrainingCoolDown> cooldown = getCoolDownValues();
            for (int i = 0; i < cooldown.Count; i++) {
                writer.WriteStartElement("CoolDown");
                cooldown[i].toXml(writer);
                writer.WriteEndElement();
            }

            if (WithIPN) {
                // As in toBinary, the stored result is written, not an unloaded one.
                loadIPN();
                writer.WriteStartElement("IPN");
                IPN.toXml(writer);
                writer.WriteEndElement();
            }
        }

        /*
         * Lets the training load its data from XML
         * 
         * @param reader - XML Reader
         */
        public void fromXml(XmlReader reader) {
            // Walks a flat stream of elements. A known name is read with a ReadElementContentAs
            // call, which consumes the element and moves the reader on. Unknown elements and
            // non-element nodes are stepped over with Read, which enters an unknown element, so a
            // child with a known name is handled as if it were top level. Points, continues and
            // cool-down entries are collected first and stored only after the training row exists.
            bool hasCreatedUTC = false;
            // The notice is held back because the Notice setter writes to the database at once,
            // and the row it belongs to is only created by import after the loop.
            string notice = null;
            List<TrainingData> points = new List<TrainingData>();
            List<ContinuedTraining> continues = new List<ContinuedTraining>();
            List<TrainingCoolDown> cooldown = new List<TrainingCoolDown>();

            while (!reader.EOF) {
                if (reader.NodeType == XmlNodeType.Element) {
                    switch (reader.Name) {
                        case "GUID":
                            GUID = reader.ReadElementContentAsString();
                            break;
                        case "Created":
                            // Created and CreatedUTC are assigned to the fields directly,
                            // bypassing the properties that keep the two in step.
                            // Convert.ToDateTime parses with the current culture.
                            fcreated = Convert.ToDateTime(reader.ReadElementContentAsString());
                            break;
                        case "CreatedUTC":
                            string val = reader.ReadElementContentAsString();
                            // An empty CreatedUTC element counts as missing, so the value is
                            // derived from Created after the loop.
                            if (val != "") {
                                fcreatedUTC = Convert.ToDateTime(val);
                                hasCreatedUTC = true;
                            }
                            break;
                        case "Distance":
                            Distance = reader.ReadElementContentAsDouble();
                            break;
                        case "Duration":
                            Duration = reader.ReadElementContentAsInt();
                            break;
                        case "EnergyUse":
                            EnergyUse = reader.ReadElementContentAsDouble();
                            break;
                        case "Strokes":
                            Strokes = reader.ReadElementContentAsInt();
                            break;
                        case "Name":
                            Name = reader.ReadElementContentAsString();
                            break;
                        case "DeviceID":
                            DeviceID = reader.ReadElementContentAsInt();
                            break;
                        case "CourseID":
                            CourseID = reader.ReadElementContentAsString();
                            break;
                        case "CourseType":
                            // The cast accepts any integer, including values that name no
                            // CourseType member. ResultMode and GearSet below behave the same way.
                            CourseType = (Common.CourseType)reader.ReadElementContentAsInt();
                            break;
                        case "WithPWC":
                            WithPWC = Common.StringToBool(reader.ReadElementContentAsString());
                            break;
                        case "StepHeight":
                            StepHeight = reader.ReadElementContentAsInt();
                            break;
                        case "StepWidth":
                            StepWidth = reader.ReadElementContentAsInt();
                            break;
                        case "TargetPulse":
                            TargetPulse = reader.ReadElementContentAsInt();
                            break;
                        case "MaxPulse":
                            MaxPulse = reader.ReadElementContentAsInt();
                            break;
                        case "ResultMode":
                            ResultMode = (Common.PWCResultMode)reader.ReadElementContentAsInt();
                            break;
                        case "PWCResult":
                            PWCResult = reader.ReadElementContentAsDouble();
                            break;
                        case "UserWeight":
                            UserWeight = reader.ReadElementContentAsDouble();
                            break;
                        case "UserAge":
                            UserAge = reader.ReadElementContentAsInt();
                            break;
                        case "RecoveryAvailable":
                            HasRecoveryValues = Common.StringToBool(reader.ReadElementContentAsString());
                            break;
                        case "RecoveryStartPulse":
                            RecoveryStart = reader.ReadElementContentAsInt();
                            break;
                        case "RecoveryEndPulse":
                            RecoveryEnd = reader.ReadElementContentAsInt();
                            break;
                        case "RecoveryDifference":
                            RecoveryDiff = reader.ReadElementContentAsInt();
                            break;
                        case "RecoveryNote":
                            RecoveryNote = reader.ReadElementContentAsDouble();
                            break;
                        case "realisticCalculation":
                            RealisticCalculation = Common.StringToBool(reader.ReadElementContentAsString());
                            break;
                        case "PowerFactor":
                            PowerFactor = reader.ReadElementContentAsInt();
                            break;
                        case "UseGeoCoord":
                            UseGeoCoord = Common.StringToBool(reader.ReadElementContentAsString());
                            break;
                        case "GearSet":
                            GearSet = (Common.GearSet)reader.ReadElementContentAsInt();
                            break;
                        case "UseAutoPower":
                            UseAutoPower = Common.StringToBool(reader.ReadElementContentAsString());
                            break;
                        case "RaceDatabaseID":
                            RaceDatabaseID = reader.ReadElementContentAsLong();
                            break;
                        case "StartPosition":
                            StartPosition = reader.ReadElementContentAsDouble();
                            break;
                        case "TargetPosition":
                            TargetPosition = reader.ReadElementContentAsDouble();
                            break;
                        case "RouteStartPointID":
                            RouteStartPointID = reader.ReadElementContentAsInt();
                            break;
                        case "RouteEndPointID":
                            RouteEndPointID = reader.ReadElementContentAsInt();
                            break;
                        case "WithIPN":
                            WithIPN = Common.StringToBool(reader.ReadElementContentAsString());
                            break;
                        case "SoftwareVersion":
                            SoftwareVersion = reader.ReadElementContentAsInt();
                            break;
                        case "UploadedToKettFit":
                            // This element sets the upload flag, which is stored in
                            // fuploadedToKettFit, the same field toXml writes back under this
                            // element name.
                            UploadedToTalvaTix = Common.StringToBool(reader.ReadElementContentAsString());
                            break;
                        case "DeviceKI":
                            DeviceKI = reader.ReadElementContentAsString();
                            break;
                        case "DeviceCA":
                            DeviceCA = reader.ReadElementContentAsString();
                            break;
                        case "DeviceSN":
                            DeviceSN = reader.ReadElementContentAsString();
                            break;
                        case "DeviceVE":
                            DeviceVE = reader.ReadElementContentAsInt();
                            break;
                        case "FunctionalThresholdPower":
                            FunctionalThresholdPower = reader.ReadElementContentAsInt();
                            break;
                        case "FunctionalThresholdPowerTest":
                            FunctionalThresholdPowerTest = Common.StringToBool(reader.ReadElementContentAsString());
                            break;
                        case "RLVSpeedFactor":
                            rlvSpeedFactor = reader.ReadElementContentAsDouble();
                            break;
                        case "HeadwindDirection":
                            HeadwindDirection = reader.ReadElementContentAsDouble();
                            break;
                        case "HeadwindSpeed":
                            HeadwindSpeed = reader.ReadElementContentAsDouble();
                            break;
                        case "Notice":
                            notice = reader.ReadElementContentAsString();
                            break;
                        case "TrainingData":
                            // A point gets this training's database but no parent yet. ParentID is
                            // set after import has given the training its ID.
                            TrainingData td = new TrainingData(_db);
                            // ReadSubtree gives the nested parser a reader limited to this
                            // element, so the nested parser cannot consume siblings that follow.
                            td.fromXML(reader.ReadSubtree());
                            points.Add(td);
                            break;
                        case "ContinuedTraining":
                            ContinuedTraining c = new ContinuedTraining();
                            c.fromXML(reader.ReadSubtree());
                            continues.Add(c);
                            break;
                        case "CoolDown":
                            TrainingCoolDown cc = new TrainingCoolDown();
                            cc.fromXML(reader.ReadSubtree());
                            cooldown.Add(cc);
                            break;
                        case "IPN":
                            // The IPN element fills the existing fipn object. It is saved only by
                            // updateIPN after the loop, and only when WithIPN was read as true.
                            fipn.fromXml(reader.ReadSubtree());
                            break;
                        default:
                            // Read on an unknown start element moves into its children instead of
                            // skipping them.
                            reader.Read();
                            break;
                    }
                } else {
                    reader.Read();
                }
            }

            // Without a CreatedUTC value, the UTC time is derived from local Created using this
            // machine's time zone.
            if (!hasCreatedUTC) fcreatedUTC = fcreated.ToUniversalTime();
            import(Name, Created, Parent);
            // import above always creates a new row through _db.newTraining. pid is never read
            // from the XML, so the owner is whatever ParentID held before the call. The notice is
            // written only now, against that new row.
            if (notice != null) Notice = notice;
            
            // Set points
            foreach (TrainingData data in points) {
                // Each point is linked to the new ID and stored through addPoint, which also sets
                // ParentID from ID.
                data.ParentID = ID;
                addPoint(data);
            }

            // Continue entries are added one by one through addContinuedTraining, while cool-down
            // values go to _db.setCoolDown as one list.
            setContinuesValues(continues);
            setCoolDownValues(cooldown);
            
            if (WithIPN) {
                updateIPN();
            }
            // Wait until the database has finished its work
            while (_db.hasWork()) DB.Platform.Sleep(500);
        }
        /* Converts a Training to BinaryMessage */
        public BinMsgIOV2 toBinary() {
            // Builds an outer message of type 5 containing, in order: an inner type-6 message with
            // the training fields, an IPN flag with an optional IPN message, and then counted
            // lists of points, continue entries and cool-down entries. fromBinary reads in the
            // same order, so any field added here must be added there at the same position, under
            // the same conditions and version checks. dataStorageMask collects which point values
            // occur.
            uint dataStorageMask = 0;
            BinMsgIOV2 bin = new BinMsgIOV2();
            bin.initWriter();
            bin.writeMessageType(5);
            // Both messages carry Common.BinaryExportVersion. fromBinary requires at least 10000
            // on both, and needs at least 10001 for strokes and 10004 for the threshold-power and
            // ride-setting fields.
            bin.writeShortValue((short)Common.BinaryExportVersion);
            BinMsgIOV2 msg = new BinMsgIOV2();
            msg.initWriter();
            msg.writeMessageType(6);
            msg.writeShortValue((short)Common.BinaryExportVersion);

            msg.writeStringValue(GUID);
            // Only the UTC creation time is stored; fromBinary derives local Created from it.
            msg.writeStringValue(CreatedUTC.ToString("yyyy-MM-dd HH:mm:ss"));
            msg.writeStringValue(Name);
            msg.writeIntValue(DeviceID);
            msg.writeStringValue(DeviceKI);
            msg.writeStringValue(DeviceCA);
            msg.writeStringValue(DeviceSN);
            msg.writeIntValue(DeviceVE);
            // Doubles are narrowed to float, so distance, energy, weight, positions and headwind
            // keep only about seven significant digits.
            msg.writeFloatValue((float)Distance);
            msg.writeIntValue(Duration);
            msg.writeFloatValue((float)EnergyUse);
            msg.writeStringValue(CourseID);
            msg.writeIntValue((int)CourseType);

            // PWC
            if (WithPWC) {
                // A leading bool tells the reader whether the six PWC values follow; when it is
                // false, nothing else of the block is written.
                msg.writeBoolValue(true);
                msg.writeIntValue(stepHeight);
                msg.writeIntValue(stepWidth);
                msg.writeIntValue(targetPulse);
                msg.writeIntValue(maxPulse);
                msg.writeIntValue((int)ResultMode);
                msg.writeFloatValue((float)PWCResult);
            } else msg.writeBoolValue(false);

            msg.writeFloatValue((float)UserWeight);
            msg.writeIntValue(userAge);
            msg.writeIntValue(_softwareVersion);

            // Pro
            if (CourseType == Common.CourseType.ctHeightProfile || CourseType == Common.CourseType.ctHeightProfile2 || CourseType == Common.CourseType.ctRouteNetwork) {
                // The three route-based course types set mask bits 4 and 32 before any point is
                // inspected, so those bits are present whatever the point values are.
                dataStorageMask |= 4u;
                dataStorageMask |= 32u;
                msg.writeBoolValue(realCalc);
                msg.writeIntValue(powerFactor);
                msg.writeFloatValue((float)fstartPosition);
                msg.writeFloatValue((float)ftargetPosition);
                msg.writeIntValue((int)fgearSet);
                msg.writeBoolValue(useAutoPower);
            }

            // The race database id is always written, as a 64-bit value.
            msg.writeInt64Value(_raceDatabaseID);

            // Recovery
            if (fRecAvail) {
                // A flag again tells the reader whether the four recovery values follow.
                msg.writeBoolValue(true);
                msg.writeFloatValue((float)fRecNote);
                msg.writeIntValue(fRecStart);
                msg.writeIntValue(fRecEnd);
                msg.writeIntValue(fRecDiff);
            } else msg.writeBoolValue(false);

            // Reading Notice may load it from the database first (see getNotice).
            msg.writeStringValue(Notice);
            // Strokes and the two threshold-power values are always written. The reader takes them
            // only from inner version 10001 and 10004 onward.
            msg.writeIntValue(Strokes);
            msg.writeIntValue(FunctionalThresholdPower);
            msg.writeBoolValue(FunctionalThresholdPowerTest);

            // New Power settings
            if (CourseType == Common.CourseType.ctHeightProfile || CourseType == Common.CourseType.ctHeightProfile2 || CourseType == Common.CourseType.ctRouteNetwork) {
                // These three floats are written only for the route-based course types, and the
                // route point ids only for route network. fromBinary mirrors both conditions.
                msg.writeFloatValue((float)rlvSpeedFactor);
                msg.writeFloatValue((float)headwindDirection);
                msg.writeFloatValue((float)headwindSpeed);
                if (CourseType == Common.CourseType.ctRouteNetwork) {
                    msg.writeIntValue(RouteStartPointID);
                    msg.writeIntValue(RouteEndPointID);
                }
            }

            bin.writeBinMsgIOValue(msg, false);
            msg.Dispose();

            // IPN
            if (WithIPN) {
                // The stored IPN result is reloaded before serialising, as in toXml.
                loadIPN();
                bin.writeBoolValue(true);
                msg = IPN.toBinary();
                bin.writeBinMsgIOValue(msg, false);
                msg.Dispose();
            } else bin.writeBoolValue(false);

            // Training Data
            List<TrainingData> values = getPoints();
            // The count comes before the point messages so that the reader knows how many to take.
            bin.writeIntValue(values.Count);
            // Data Mask
            for (int i = 0; i < values.Count; i++) {
                // One mask is OR-ed over all points and then passed to every point's toBinary, so
                // all points share one layout. For example, one point with Power 120 and another
                // with RPM 85, and nothing else set, give mask 1 | 2 = 3 for both. Bits are only
                // ever set, never cleared.
                TrainingData td = values[i];
                // Only strictly positive values set a bit, so a training whose grades are all zero
                // or negative leaves bit 4 unset unless the course type set it above.
                if (td.Power > 0.0) {
                    dataStorageMask |= 1u;
                }
                if (td.RPM > 0.0) {
                    dataStorageMask |= 2u;
                }
                if (td.Grade > 0.0) {
                    dataStorageMask |= 4u;
                }
                if (td.Gear > 0) {
                    dataStorageMask |= 8u;
                }
                if (td.PulsePercent > 0.0) {
                    dataStorageMask |= 16u;
                }
                if (td.AutoPower > 0) {
                    dataStorageMask |= 64u;
                }
                if (td.Strokes > 0) {
                    dataStorageMask |= 128u;
                }
                if (td.WithPulseArea) {
                    dataStorageMask |= 2048u;
                }
                if (td.WithMaxPulse) {
                    dataStorageMask |= 4096u;
                }
                if (td.WithRPMArea) {
                    dataStorageMask |= 8192u;
                }
                if (td.RangeType > 0) {
                    dataStorageMask |= 16384u;
                }
                if (td.InShadow) {
                    dataStorageMask |= 32768u;
                }
            }

            // Points are serialised in a second pass because the mask must be complete before the
            // first point is written.
            for (int i = 0; i < values.Count; i++) {
                msg = values[i].toBinary(dataStorageMask);
                bin.writeBinMsgIOValue(msg, false);
                msg.Dispose();
            }

            // Continue 
            List<ContinuedTraining> cVal = getContinues();
            bin.writeIntValue(cVal.Count);
            foreach (ContinuedTraining value in cVal) {
                msg = value.toBinary();
                bin.writeBinMsgIOValue(msg, false);
                msg.Dispose();
            }
            // CoolDown
            List<TrainingCoolDown> cdVal = getCoolDownValues();
            bin.writeIntValue(cdVal.Count);
            foreach (TrainingCoolDown value in cdVal) {
                msg = value.toBinary();
                bin.writeBinMsgIOValue(msg, false);
                msg.Dispose();
            }
            // The message is returned without being disposed; each embedded message was disposed
            // right after it was copied in.
            return bin;
        }

        /* Sets Training data from a message */
        public bool fromBinary(BinMsgIOV2 msg) {
            // Rewinds the message, then accepts only outer type 5. Any other type returns false
            // before any field is changed.
            msg.reset();
            int msgType = msg.getMessageType();
            if (msgType == 5) {
                bool retVal = true;
                int binVersion = msg.getShortValue();
                // Outer versions below 10000 are rejected before any field is touched.
                if (binVersion >= 10000) {
                    BinMsgIOV2 inner = msg.getBinMsgIOValue();
                    inner.reset();
                    int innerType = inner.getMessageType();
                    if (innerType == 6) {
                        int innerVersion = inner.getShortValue();
                        // An inner version below 10000 makes the result false, but the IPN flag
                        // and the lists after the inner message are still read.
                        if (innerVersion >= 10000) {
                            // The field order mirrors toBinary exactly; one mismatch shifts every
                            // later read.
                            GUID = inner.getStringValue();
                            CreatedUTC = Convert.ToDateTime(inner.getStringValue());
                            // Setting Created through its property also recomputes CreatedUTC from
                            // that local value.
                            Created = CreatedUTC.ToLocalTime();
                            Name = inner.getStringValue();
                            DeviceID = inner.getIntValue();
                            DeviceKI = inner.getStringValue();
                            DeviceCA = inner.getStringValue();
                            DeviceSN = inner.getStringValue();
                            DeviceVE = inner.getIntValue();
                            Distance = inner.getFloatValue();
                            Duration = inner.getIntValue();
                            EnergyUse = inner.getFloatValue();
                            CourseID = inner.getStringValue();
                            // A missing course id becomes "", which the Course getter treats as no
                            // course.
                            if (CourseID == null) CourseID = "";
                            CourseType = (Common.CourseType)inner.getIntValue();
                            WithPWC = inner.getBoolValue();
                            // When the flag is false, the PWC fields keep their earlier values,
                            // which are the constructor defaults on a fresh object.
                            if (WithPWC) {
                                stepHeight = inner.getIntValue();
                                stepWidth = inner.getIntValue();
                                targetPulse = inner.getIntValue();
                                maxPulse = inner.getIntValue();
                                ResultMode = (Common.PWCResultMode)inner.getIntValue();
                                PWCResult = inner.getFloatValue();
                            }
                            UserWeight = inner.getFloatValue();
                            userAge = inner.getIntValue();
                            SoftwareVersion = inner.getIntValue();
                            // The course type read just above decides whether the route-based
                            // block is present, the same condition the writer uses.
                            if (CourseType == Common.CourseType.ctHeightProfile || CourseType == Common.CourseType.ctHeightProfile2 || CourseType == Common.CourseType.ctRouteNetwork) {
                                realCalc = inner.getBoolValue();
                                powerFactor = inner.getIntValue();
                                fstartPosition = inner.getFloatValue();
                                ftargetPosition = inner.getFloatValue();
                                fgearSet = (Common.GearSet)inner.getIntValue();
                                useAutoPower = inner.getBoolValue();
                            }
                            _raceDatabaseID = inner.getInt64Value();
                            fRecAvail = inner.getBoolValue();
                            if (fRecAvail) {
                                fRecNote = inner.getFloatValue();
                                fRecStart = inner.getIntValue();
                                fRecEnd = inner.getIntValue();
                                fRecDiff = inner.getIntValue();
                            }
                            // The note goes straight into fnotice, bypassing the Notice setter, so
                            // nothing is written to the database here. ImportedNotice exposes it
                            // until importTraining saves it.
                            fnotice.Note = inner.getStringValue();
                            // Version 1.001
                            if (innerVersion >= 10001) {
                                // Inner messages older than 10001 end before this field, so
                                // strokes keep their previous value.
                                fstrokes = inner.getIntValue();
                            }
                            // Version 1.004
                            if (innerVersion >= 10004) {
                                // From 10004 on, threshold power is followed by the ride settings,
                                // again only for the route-based course types.
                                FunctionalThresholdPower = inner.getIntValue();
                                FunctionalThresholdPowerTest = inner.getBoolValue();
                                // New Power settings
                                if (CourseType == Common.CourseType.ctHeightProfile || CourseType == Common.CourseType.ctHeightProfile2 || CourseType == Common.CourseType.ctRouteNetwork) {
                                    rlvSpeedFactor = inner.getFloatValue();
                                    headwindDirection = inner.getFloatValue();
                                    headwindSpeed = inner.getFloatValue();
                                    if (CourseType == Common.CourseType.ctRouteNetwork) {
                                        RouteStartPointID = inner.getIntValue();
                                        RouteEndPointID = inner.getIntValue();
                                    }
                                }
                            }
                        } else retVal = false;
                    }
                    inner.Dispose();
                    WithIPN = msg.getBoolValue();
                    if (WithIPN) {
                        IPNTestResult r = null;
                        // The stored IPN result is loaded first. If it is valid, that same object
                        // is refilled from the message; otherwise a new result without a database
                        // is used. fipn then refers to whichever was filled.
                        loadIPN();
                        if (fipn != null && fipn.Valid) r = fipn;
                        else r = new IPNTestResult();
                        inner = msg.getBinMsgIOValue();
                        r.fromBinary(inner);
                        inner.Dispose();
                        fipn = r;
                    }
                    // The lists are replaced, not appended to. They stay in memory until
                    // importTraining writes them.
                    dataPoints = new List<TrainingData>();
                    int iCnt = msg.getIntValue();
                    for (int i = 0; i < iCnt; i++) {
                        // Points are created with the default constructor and no parent;
                        // importTraining sets ParentID when it stores them.
                        TrainingData v = new TrainingData();
                        inner = msg.getBinMsgIOValue();
                        v.fromBinary(inner);
                        inner.Dispose();
                        dataPoints.Add(v);
                    }
                    iCnt = msg.getIntValue();
                    continueData = new List<ContinuedTraining>();
                    for (int i = 0; i < iCnt; i++) {
                        ContinuedTraining v = new ContinuedTraining();
                        inner = msg.getBinMsgIOValue();
                        v.fromBinary(inner);
                        inner.Dispose();
                        continueData.Add(v);
                    }
                    iCnt = msg.getIntValue();
                    coolDownData = new List<TrainingCoolDown>();
                    for (int i = 0; i < iCnt; i++) {
                        TrainingCoolDown v = new TrainingCoolDown();
                        inner = msg.getBinMsgIOValue();
                        v.fromBinary(inner);
                        inner.Dispose();
                        coolDownData.Add(v);
                    }
                } else retVal = false;
                // True when both versions were accepted and no inner check failed.
                return retVal;
            } else return false;
        }

        /* Import a training, if this is not a valid training it will be stored as a new training, otherwise the stored one will be overwritten */
        public bool importTraining(User parent) {
            // When fid is not positive, a row is inserted under the given user; otherwise the
            // existing row is overwritten. Either way the lists fromBinary put in dataPoints,
            // continueData and coolDownData are what gets written, and dataPoints must not be
            // null.
            if (!Valid) {
                ParentID = parent.ID;
                _db.newTraining(this);
            }
            // Checked again after the insert: if fid is still not positive, nothing else is
            // written and false is returned.
            if (Valid) {
                updateIPN();
                List<TrainingData> old = getPoints();
                // Imported points reuse stored point IDs by position. With 3 stored and 5 imported
                // points, the first 3 are updated in place and 2 are added; with 5 stored and 3
                // imported, 3 are updated and the remaining 2 are deleted below.
                for (int i = 0; i < dataPoints.Count; i++) {
                    if (i < old.Count) {
                        dataPoints[i].ID = old[i].ID;
                        dataPoints[i].ParentID = ID;
                        updatePoint(dataPoints[i]);
                    } else {
                        dataPoints[i].ParentID = ID;
                        addPoint(dataPoints[i]);
                    }
                }
                // If there are more ponts on the database they are deleted.
                if (old.Count > dataPoints.Count) {
                    for (int i = dataPoints.Count; i < old.Count; i++) {
                        _db.deleteTrainingData(old[i]);
                    }
                }
                // Continue and cool-down entries are handed over as whole lists, then the training
                // row, its notice and its index are written. The loop after this blocks until the
                // database reports no pending work.
                _db.setContinuedTrainings(ID, continueData);
                _db.setCoolDown(ID, coolDownData);
                _db.updateTraining(this);
                _db.updateNotice(this);
                _db.indexTraining(ID);
                while (_db.hasWork()) DB.Platform.Sleep(200);
                return true;
            }
            return false;
        }

        /* Comperisons and Opereartors */
        public static bool operator ==(Training u1, Training u2) {
            // Equality is by fid only, so two unsaved trainings, both with fid -1, compare equal.
            // A null and a non-null compare unequal.
            if (((object)u1 == null) && ((object)u2 == null)) return true;
            if (((object)u1 == null) || ((object)u2 == null)) return false;
            return (u1.fid == u2.fid);
        }

        public static bool operator !=(Training u1, Training u2) {
            // Mirrors ==: exactly one null gives true, two nulls give false, and otherwise the
            // fids are compared.
            if (((object)u1 == null) && ((object)u2 != null)) return true;
            if (((object)u1 != null) && ((object)u2 == null)) return true;
            if (((object)u1 == null) || ((object)u2 == null)) return false;
            return (u1.fid != u2.fid);
        }

        public override bool Equals(Object obj) {
            // null and objects of other types return false.
            if (!(obj is Training)) return false;
            return Equals((Training)obj);
        }

        public bool Equals(Training training) {
            // Compares fid only, like the operators; GUID and content play no part.
            return (fid == training.fid);
        }

        public override int GetHashCode() {
            // The hash is taken from the GUID string.
            return GUID.GetHashCode();
        }

        /* Getter - Setter */
        public DateTime Created { get { return fcreated; } set { fcreated = value; fcreatedUTC = fcreated.ToUniversalTime(); } }
        /// <summary>
        /// Both setters keep the pair consistent by converting through the local time zone.
        /// setCreatedRaw and setCreatedUTCRaw change one side only.
        /// </summary>
        public DateTime CreatedUTC { get { return fcreatedUTC; } set { fcreatedUTC = value; fcreated = fcreatedUTC.ToLocalTime(); } }
        public double Distance { get { return fdistance; } set { fdistance = value; } }
        // Used when continue multiple times, the value will be the base + start offset.
        public double ContinueDistance { get { return fdistance + (fstartPosition > 0 ? fstartPosition : 0); } }
        public int Duration { get { return fduration; } set { fduration = value; } }
        // Used when continue multiple times, the value will be the base + start offset.
        public double ContinueDuration { get { return fduration + (fstartPosition > 0 ? fstartPosition : 0); } }
        /// <summary>
        /// Duration is read as seconds here, so 3725 becomes 01:02:05.
        /// </summary>
        public TimeSpan DurationTS { get { return TimeSpan.FromSeconds(fduration); } }
        public double EnergyUse { get { return fenergyuse; } set { fenergyuse = value; } }
        public int Strokes { get { return fstrokes; } set { fstrokes = value; } }
        public int ID { get { return fid; } set { fid = value; } }
        public string GUID { get { return fguid; } set { fguid = value; } }
        /// <summary>
        /// addContinues resets this to 0 before saving the row.
        /// </summary>
        public long SyncVersion { get { return fsyncVersion; } set { fsyncVersion = value; } }
        public string Name { get { return fname; } set { fname = value; } }

        /// <summary>
        /// Each read builds a new User and loads it by pid from the database; nothing is cached.
        /// </summary>
        public User Parent { get { return parent(); } }
        public int ParentID { get { return pid; } set { pid = value; } }
        /// <summary>
        /// Valid only when fid is positive, so both -1 and 0 count as not stored.
        /// </summary>
        public bool Valid { get { return valid(); } }

        public int DeviceID { get { return fdeviceid; } set { fdeviceid = value; } }

        // Track used
        public Track Course {
            // With a non-empty CourseID, a valid cached track is returned at once. Otherwise the
            // id is looked up in the database, then in the static placeholder cache, and finally a
            // new placeholder is created. An empty or null CourseID returns null.
            get {
                if (CourseID != null && CourseID != "") {
                    if (ftrack != null && ftrack.Valid) return ftrack;
                    else {
                        // Convert.ToInt64 throws for a non-numeric CourseID, and a negative value
                        // turns into a large ulong.
                        ulong id = (ulong)Convert.ToInt64(CourseID);
                        ftrack = new Track(_db);
                        ftrack.getByCourseID(id);
                        // After a miss ftrack holds an invalid Track, so the next read queries the
                        // database again before falling back to the cache.
                        if (ftrack.Valid) return ftrack;
                        else if (_tempTracks.ContainsKey(id)) return _tempTracks[id];
                        // The placeholder is named after this training and stored in the static
                        // dictionary shared by all instances, so later trainings with the same
                        // course id get the first one's name.
                        Track track = new Track();
                        track.Name = Name;
                        track.CourseID = id;
                        _tempTracks[id] = track;
                        return track;
                    }
                } else return null;
            }
        }
        public string CourseID { get { return fcourseid; } set { fcourseid = value; } }
        public Common.CourseType CourseType { get { return fcourseType; } set { fcourseType = value; } }
        public double StartPosition { get { return fstartPosition; } set { fstartPosition = value; } }
        public double TargetPosition { get { return ftargetPosition; } set { ftargetPosition = value; } }
        public int RouteStartPointID { get{ return routeStartPointID; } set { routeStartPointID = value; } }
        public int RouteEndPointID { get { return routeEndPointID; } set { routeEndPointID = value; } }
        public bool WithIPN { get { return withIPN; } set { withIPN = value; } }
        /// <summary>
        /// The device layer's OperationMode (as int) the training ran the trainer in; a pacer
        /// started from this training uses it. Not a column: 0 (None) unless set.
        /// </summary>
        public int OperationMode { get; set; }

        // PWC values
        public bool WithPWC { get { return withPWC; } set { withPWC = value; } }
        public int StepHeight { get { return stepHeight; } set { stepHeight = value; } }
        public int StepWidth { get { return stepWidth; } set { stepWidth = value; } }
        public int TargetPulse { get { return targetPulse; } set { targetPulse = value; } }
        public int MaxPulse { get { return maxPulse; } set { maxPulse = value; } }
        public Common.PWCResultMode ResultMode { get { return resultMode; } set { resultMode = value; } }
        public double PWCResult { get { return pwcResult; } set { pwcResult = value; } }

        public double UserWeight { get { return userWeight; } set { userWeight = value; } }
        public int UserAge { get { return userAge; } set { userAge = value; } }

        // Start Astrand Pro Values
        public bool RealisticCalculation { get { return realCalc; } set { realCalc = value; } }
        public int PowerFactor { get { return powerFactor; } set { powerFactor = value; } }
        public bool UseGeoCoord { get { return useGeoCoord; } set { useGeoCoord = value; } }
        public Common.GearSet GearSet { get { return fgearSet; } set { fgearSet = value; } }
        public bool UseAutoPower { get { return useAutoPower; } set { useAutoPower = value; } }
        // End Astrand Pro Values

        // Recovery values
        public bool HasRecoveryValues { get { return fRecAvail; } set { fRecAvail = value; } }
        public double RecoveryNote { get { return fRecNote; } set { fRecNote = value; } }
        public int RecoveryStart { get { return fRecStart; } set { fRecStart = value; } }
        public int RecoveryEnd { get { return fRecEnd; } set { fRecEnd = value; } }
        public int RecoveryDiff { get { return fRecDiff; } set { fRecDiff = value; } }

        // Race Database
        public long RaceDatabaseID { get { return _raceDatabaseID; } set { _raceDatabaseID = value; } }

        /// <summary>
        /// Reading loads the note lazily; writing stores it in the database immediately through
        /// setNotice.
        /// </summary>
        public string Notice { get { return getNotice(); } set { setNotice(value); } }

        /// <summary>
        /// Returns the notice object as it stands, without loading it.
        /// </summary>
        public TrainingNotice NoticeObj { get { return fnotice; } }
        public IPNTestResult IPN { get { return getIPN(); } }

        /// <summary>
        /// A threshold of 25 or less counts as none, and TrainingStressScore and IntensityFactor
        /// then return 0.
        /// </summary>
        public bool HasFunctionalThresholdPower { get { return functionalThresholdPower > 25; } }
        public int FunctionalThresholdPower { get { return functionalThresholdPower; } set { functionalThresholdPower = value; } }
        public bool FunctionalThresholdPowerTest { get { return functionalThresholdPowerTest; } set { functionalThresholdPowerTest = value; } }

        /**
         * Calculate Training Stress Score
         **/
        public double TrainingStressScore {
            get {
                if (HasFunctionalThresholdPower) {
                    // Duration × NP × IF / (FTP × 3600) × 100. For 3600 s at NP 200 and FTP 200,
                    // IF is 1 and the score is 3600 × 200 × 1 / 720000 × 100 = 100.
                    return (Duration * Statistics.NormalizedPower * IntensityFactor) / (FunctionalThresholdPower * 3600) * 100;
                }
                return 0;
            }
        }
        /**
         * Calculate Intensity Factor
         **/
        public double IntensityFactor {
            get {
                if (HasFunctionalThresholdPower) {
                    // The ratio of normalized power to threshold power: NP 180 and FTP 240 give
                    // 0.75. Reading Statistics may run the statistics query.
                    return Statistics.NormalizedPower / FunctionalThresholdPower;
                }
                return 0;
            }
        }

        // New power settings
        public double RLVSpeedFactor { get { return rlvSpeedFactor; } set { rlvSpeedFactor = value; } }
        public double HeadwindSpeed { get { return headwindSpeed; } set { headwindSpeed = value; } }
        public double HeadwindDirection { get { return headwindDirection; } set { headwindDirection = value; } }

        /// <summary>
        /// Once cached, stats is returned as is; otherwise getStatistics queries the database, and
        /// it caches only when the database was open.
        /// </summary>
        public TrainingStats Statistics { get { if (statsLoaded) return stats; else return getStatistics(); } }

        // KettFit properties
        public int SoftwareVersion { get { return _softwareVersion; } set { _softwareVersion = value; } }
        public bool UploadedToTalvaTix { get { return fuploadedToKettFit; } set { fuploadedToKettFit = value; } }
        public string DeviceKI { get { return fdeviceKI; } set { fdeviceKI = value; } }
        public string DeviceCA { get { return fdeviceCA; } set { fdeviceCA = value; } }
        public string DeviceSN { get { return fdeviceSN; } set { fdeviceSN = value; } }
        public int DeviceVE { get { return fdeviceVE; } set { fdeviceVE = value; } }

        /*
         * Returns the measurement point in the training, trying access this while QueueObject is still working will result in 
         * bad data
         * 
         * @return Return a list containing the measurement data.
         */

        public List<TrainingData> getPoints() {
            // Every call queries the database with the current fid; nothing is cached, so loops
            // should keep the returned list.
            return _db.getTrainingData(fid);
        }

        /*
         * Returns the cool down points in the training, trying access this while QueueObject is still working will result in 
         * bad data
         * 
         * @return Return a list containing the cool down data.
         */

        public List<TrainingCoolDown> getCoolDownValues() {
            // Queried afresh on each call with fid, like getPoints.
            return _db.getCoolDown(fid);
        }

        /*
         * Returns the continues point in the training, trying access this while QueueObject is still working will result in 
         * bad data
         * 
         * @return Return a list containing the continues data.
         */

        public List<ContinuedTraining> getContinues() {
            // Queried afresh on each call with fid, like getPoints.
            return _db.getContinuedTraining(fid);
        }

        /*
         * Loads the training from the database.
         * 
         * @param id - Traning ID
         */

        public void getTraining(int id) {
            // Fills this object through the ref parameter, then loads the stored IPN result so
            // that IPN, toXml and toBinary see it.
            Training t = this;
            _db.getTraining(id, ref t);
            loadIPN();
        }

        /*
         * Creates a trianing
         * 
         * @param name - Name of the training
         * @param parent - User owning the traning
         * @return The ID of the created training
         */

        public int create(string name, User parent) {
            // The creation time is the current local time, with the UTC value derived from it. The
            // ID returned is fid as it stands after _db.newTraining.
            fcreated = DateTime.Now;
            fcreatedUTC = fcreated.ToUniversalTime();
            fname = name;
            pid = parent.ID;
            _db.newTraining(this);
            return fid;
        }

        /*
         * Imports a training
         * 
         * @param name - Name of the training
         * @param date - Date on which the traning happened (Created Date)
         * @param parent - User owning the training
         * @return The ID of the imported training
         */

        public int import(string name, DateTime createDate, User parent) {
            // Differs from create only in taking the creation date from the caller; fromXml uses
            // this path.
            fcreated = createDate;
            fcreatedUTC = fcreated.ToUniversalTime();
            fname = name;
            pid = parent.ID;
            _db.newTraining(this);
            return fid;
        }

        /*
         * Adds a measurement point to the training
         * 
         * @param data - Data
         */

        public void addPoint(TrainingData data) {
            // ParentID is taken from ID, so a point added before the training is stored gets -1.
            data.ParentID = ID;
            _db.addTrainingData(data);
        }

        /*
         * Updates a measurment poin
         * 
         * @parma data - Data
         */

        public void updatePoint(TrainingData data) {
            // The point must already carry its stored ID; importTraining copies those IDs from the
            // existing points before calling this.
            _db.updateTrainingData(data);
        }

        /*
         * For importing
         */

        public void setContinuesValues(List<ContinuedTraining> continues) {
            // Adds each entry in list order, without removing entries already stored for fid.
            for (int i = 0; i < continues.Count; i++) {
                _db.addContinuedTraining(fid, continues[i]);
            }
        }

        /*
         * Continue training
         */
        public void addContinues() {
            // The new continue marker starts after the last stored point. With 120 points whose
            // last distance is 3.5, StartIndex is 120 and StartDistance is 3.5. With no points,
            // StartDistance keeps its default.
            ContinuedTraining cont = new ContinuedTraining();
            List<TrainingData> points = getPoints();
            cont.StartIndex = points.Count;
            if (points.Count > 0) cont.StartDistance = points[points.Count - 1].Distance;
            _db.addContinuedTraining(fid, cont);
            // SyncVersion is reset to 0 and the whole row is saved through _db.updateTraining.
            SyncVersion = 0;
            _db.updateTraining(this);
        }

        public void setCoolDownValues(List<TrainingCoolDown> cd) {
            _db.setCoolDown(fid, cd);
        }

        public void addCoolDown(TrainingCoolDown cd) {
            _db.addCoolDown(fid, cd);
        }

        /**
         * Functions for loading and caching IPN
         **/

        public void updateIPN() {
            // Passes this training to the database, which stores its IPN result.
            _db.updateIPNResult(this);
        }

        public void loadIPN() {
            // Lets the database fill this training's IPN result from storage.
            _db.loadIPNResult(this);
        }

        /**
         * During importing training the points will be stored in the class until the training is saved
         */
        public List<TrainingData> ImportedPoints { get { return dataPoints; } }
        /// <summary>
        /// These lists stay null until fromBinary fills them.
        /// </summary>
        public List<ContinuedTraining> ImportedContinues { get { return continueData; } }
        public List<TrainingCoolDown> ImportedCooldown { get { return coolDownData; } }
        public String ImportedNotice { get { return fnotice.Note; } }

        /// <summary>
        /// Does nothing; rows are created through _db.newTraining in create, import and
        /// importTraining.
        /// </summary>
        public override void insert() { }

        public override void update() {
            // The connection mutex is held for the whole statement. The finally block releases it
            // even when preparing or executing throws.
            try {
                _db.ConnectionMutex.WaitOne();
                // Placeholders are bound by zero-based position below, so the column order here
                // and the bind indexes must match. ID is the last placeholder, at index 46.
                // Created, DeviceID and CourseID are not part of this statement.
                string query = "UPDATE Training SET ";
                query += "PID = ?, Distance = ?, Duration = ?,";
                query += "EnergyUse = ?, Name = ?, CourseType = ?, ";
                query += "WithPWC = ?, StepHeight = ?, StepWidth = ?, ";
                query += "TargetPulse = ?, MaxPulse = ?, ResultMode = ?, ";
                query += "PWCResult = ?, UserWeight = ?, UserAge = ?, ";
                query += "RecoveryAvailable = ?, RecoveryStartPulse = ?, RecoveryEndPulse = ?, ";
                query += "RecoveryDifference = ?, RecoveryNote = ?, realisticCalculation = ?, ";
                query += "PowerFactor = ?, UseGeoCoord = ?, GearSet = ?, ";
                query += "UseAutoPower = ?, RaceDatabaseID = ?, StartPosition = ?, ";
                query += "TargetPosition = ?, WithIPN = ?, SoftwareVersion = ?, UploadedToTalvaTix = ?, ";
                query += "DeviceKI = ?, DeviceCA = ?, CreatedUTC = ?, DeviceSN = ?, DeviceVE = ?, GUID = ?, ";
                query += "SyncVersion = ?, Strokes = ?, FunctionalThresholdPower = ?, FunctionalThresholdPowerTest = ?, RLVSpeedFactor = ?, ";
                query += "HeadwindDirection = ?, HeadwindSpeed = ?, RouteStartPointID = ?, RouteEndPointID = ? ";
                query += "WHERE ID = ?";

                SQLPreparedCommand cmd = _db.Connection.PrepareCommand(query);
                // If the command cannot be prepared, nothing is written and no error is raised.
                if (cmd != null) {
                    cmd.Reset();
                    cmd.BindIntValue(0, pid);
                    cmd.BindDoubleValue(1, fdistance);
                    cmd.BindIntValue(2, fduration);
                    cmd.BindDoubleValue(3, fenergyuse);
                    cmd.BindTextValue(4, fname);
                    cmd.BindIntValue(5, (int)fcourseType);
                    // Flags are stored as 1 or 0, the form the INTEGER columns in the static
                    // constructor expect.
                    cmd.BindIntValue(6, withPWC ? 1 : 0);
                    cmd.BindIntValue(7, stepHeight);
                    cmd.BindIntValue(8, stepWidth);
                    cmd.BindIntValue(9, targetPulse);
                    cmd.BindIntValue(10, maxPulse);
                    cmd.BindIntValue(11, (int)resultMode);
                    cmd.BindDoubleValue(12, pwcResult);
                    cmd.BindDoubleValue(13, userWeight);
                    cmd.BindIntValue(14, userAge);
                    cmd.BindIntValue(15, fRecAvail ? 1 : 0);
                    cmd.BindIntValue(16, fRecStart);
                    cmd.BindIntValue(17, fRecEnd);
                    cmd.BindIntValue(18, fRecDiff);
                    cmd.BindDoubleValue(19, fRecNote);
                    cmd.BindIntValue(20, realCalc ? 1 : 0);
                    cmd.BindIntValue(21, powerFactor);
                    cmd.BindIntValue(22, useGeoCoord ? 1 : 0);
                    cmd.BindIntValue(23, (int)fgearSet);
                    cmd.BindIntValue(24, useAutoPower ? 1 : 0);
                    cmd.BindInt64Value(25, _raceDatabaseID);
                    cmd.BindDoubleValue(26, fstartPosition);
                    cmd.BindDoubleValue(27, ftargetPosition);
                    cmd.BindIntValue(28, withIPN ? 1 : 0);
                    cmd.BindIntValue(29, _softwareVersion);
                    cmd.BindIntValue(30, fuploadedToKettFit ? 1 : 0);
                    cmd.BindTextValue(31, fdeviceKI);
                    cmd.BindTextValue(32, fdeviceCA);
                    // CreatedUTC is stored as text with the same pattern used in XML and binary
                    // exports.
                    cmd.BindTextValue(33, fcreatedUTC.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.BindTextValue(34, fdeviceSN);
                    cmd.BindIntValue(35, fdeviceVE);
                    cmd.BindTextValue(36, fguid);
                    cmd.BindInt64Value(37, fsyncVersion);
                    cmd.BindIntValue(38, fstrokes);
                    cmd.BindIntValue(39, FunctionalThresholdPower);
                    cmd.BindIntValue(40, FunctionalThresholdPowerTest ? 1 : 0);
                    cmd.BindDoubleValue(41, RLVSpeedFactor);
                    cmd.BindDoubleValue(42, HeadwindDirection);
                    cmd.BindDoubleValue(43, HeadwindSpeed);
                    cmd.BindIntValue(44, RouteStartPointID);
                    cmd.BindIntValue(45, RouteEndPointID);

                    cmd.BindIntValue(46, fid);
                    cmd.Execute();
                    cmd.Dispose();
                }
            } finally {
                _db.ConnectionMutex.ReleaseMutex();
            }
        }

        public override void deleteObject() {
            // Resetting fid to -1 makes Valid false, so a later importTraining on this object
            // would insert a new row.
            _db.deleteTraining(this);
            fid = -1;
        }

        public override void execute() { }

        public override string ToString() {
            return fname;
        }

        // Internal functions
        internal void setCreatedRaw(DateTime dt) {
            // Sets only the local time, without the conversion the Created property applies to
            // CreatedUTC.
            fcreated = dt;
        }

        internal void setCreatedUTCRaw(DateTime dt) {
            // Sets only the UTC time, leaving the local time unchanged.
            fcreatedUTC = dt;
        }

        private User parent() {
            User u = new User(_db);
            u.getUser(pid);
            return u;
        }

        private bool valid() {
            // The same rule Valid exposes: only positive ids count as stored.
            if (fid <= 0) return false;
            return true;
        }

        // Lazy loading of note
        private string getNotice() {
            // Loads the note from the database only while the notice ID is negative, so later
            // reads return the cached text.
            if (fnotice.ID < 0) _db.loadNotice(this);
            return fnotice.Note;
        }

        // Statistiks
        private TrainingStats getStatistics() {
            // PID -1 marks a result with no row; it stays -1 when the database is closed or has no
            // statistics for this training.
            TrainingStats ts = new TrainingStats();
            ts.PID = -1;
            // While the database is closed nothing is cached, so the next call queries again.
            if (_db.isOpen()) {
                try {
                    _db.ConnectionMutex.WaitOne();
                    string query = "SELECT PID, Duration, Distance, EnergyUse, Power_Avg, Power_Max, Power_Min, Speed_Avg, Speed_Max, Speed_Min, ";
                    query += "Grade_Avg, Grade_Max, Grade_Min, RPM_Avg, RPM_Max, RPM_Min, Pulse_Avg, Pulse_Max, Pulse_Min, ";
                    query += "Gear_Avg, Gear_Max, Gear_Min, Height_Avg, Height_Max, Height_Min, AutoPower_Avg, AutoPower_Max, AutoPower_Min, Strokes, ";
                    query += "BrakeLevel_Avg, BrakeLevel_Max, BrakeLevel_Min,AvPower_Avg, AvPower_Max, AvPower_Min,MaxPower_Avg, MaxPower_Max, MaxPower_Min, ";
                    query += "SPM_Avg, SPM_Max, SPM_Min, NormalizedPower ";
                    // The select order fixes the field indexes read below; adding a column means
                    // shifting nothing before it and appending its index.
                    query += "FROM TrainingStats WHERE PID = ?;";
                    SQLPreparedCommand cmd = _db.Connection.PrepareCommand(query);
                    if (cmd != null) {
                        cmd.Reset();
                        cmd.BindIntValue(0, fid);
                        SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null) {
                            if (!ds.Eof()) {
                                // Any read error stops filling, and the fields read up to that
                                // point keep their values.
                                try {
                                    if (!ds.IsDBNull(0)) ts.PID = ds.GetIntField(0);
                                    if (!ds.IsDBNull(1)) ts.Duration = ds.GetIntField(1);
                                    if (!ds.IsDBNull(2)) ts.Distance = ds.GetDoubleField(2);
                                    if (!ds.IsDBNull(3)) ts.EnergyUse = ds.GetDoubleField(3);
                                    if (!ds.IsDBNull(4)) ts.Power_Avg = ds.GetDoubleField(4);
                                    if (!ds.IsDBNull(5)) ts.Power_Max = ds.GetDoubleField(5);
                                    if (!ds.IsDBNull(6)) ts.Power_Min = ds.GetDoubleField(6);
                                    if (!ds.IsDBNull(7)) ts.Speed_Avg = ds.GetDoubleField(7);
                                    if (!ds.IsDBNull(8)) ts.Speed_Max = ds.GetDoubleField(8);
                                    if (!ds.IsDBNull(9)) ts.Speed_Min = ds.GetDoubleField(9);
                                    if (!ds.IsDBNull(10)) ts.Grade_Avg = ds.GetDoubleField(10);
                                    if (!ds.IsDBNull(11)) ts.Grade_Max = ds.GetDoubleField(11);
                                    if (!ds.IsDBNull(12)) ts.Grade_Min = ds.GetDoubleField(12);
                                    if (!ds.IsDBNull(13)) ts.RPM_Avg = ds.GetDoubleField(13);
                                    if (!ds.IsDBNull(14)) ts.RPM_Max = ds.GetDoubleField(14);
                                    if (!ds.IsDBNull(15)) ts.RPM_Min = ds.GetDoubleField(15);
                                    if (!ds.IsDBNull(16)) ts.Pulse_Avg = ds.GetDoubleField(16);
                                    if (!ds.IsDBNull(17)) ts.Pulse_Max = ds.GetDoubleField(17);
                                    if (!ds.IsDBNull(18)) ts.Pulse_Min = ds.GetDoubleField(18);
                                    if (!ds.IsDBNull(19)) ts.Gear_Avg = ds.GetDoubleField(19);
                                    if (!ds.IsDBNull(20)) ts.Gear_Max = ds.GetDoubleField(20);
                                    if (!ds.IsDBNull(21)) ts.Gear_Min = ds.GetDoubleField(21);
                                    if (!ds.IsDBNull(22)) ts.Height_Avg = ds.GetDoubleField(22);
                                    if (!ds.IsDBNull(23)) ts.Height_Max = ds.GetDoubleField(23);
                                    if (!ds.IsDBNull(24)) ts.Height_Min = ds.GetDoubleField(24);
                                    if (!ds.IsDBNull(25)) ts.AutoPower_Avg = ds.GetDoubleField(25);
                                    if (!ds.IsDBNull(26)) ts.AutoPower_Max = ds.GetDoubleField(26);
                                    if (!ds.IsDBNull(27)) ts.AutoPower_Min = ds.GetDoubleField(27);
                                    if (!ds.IsDBNull(28)) ts.Strokes = ds.GetIntField(28);
                                    if (!ds.IsDBNull(29)) ts.BrakeLevel_Avg = ds.GetIntField(29);
                                    if (!ds.IsDBNull(30)) ts.BrakeLevel_Max = ds.GetIntField(30);
                                    if (!ds.IsDBNull(31)) ts.BrakeLevel_Min = ds.GetIntField(31);
                                    if (!ds.IsDBNull(32)) ts.AvPower_Avg = ds.GetDoubleField(32);
                                    if (!ds.IsDBNull(33)) ts.AvPower_Max = ds.GetIntField(33);
                                    if (!ds.IsDBNull(34)) ts.AvPower_Min = ds.GetIntField(34);
                                    if (!ds.IsDBNull(35)) ts.MaxPower_Avg = ds.GetDoubleField(35);
                                    if (!ds.IsDBNull(36)) ts.MaxPower_Max = ds.GetIntField(36);
                                    if (!ds.IsDBNull(37)) ts.MaxPower_Min = ds.GetIntField(37);
                                    if (!ds.IsDBNull(38)) ts.SPM_Avg = ds.GetDoubleField(38);
                                    if (!ds.IsDBNull(39)) ts.SPM_Max = ds.GetIntField(39);
                                    if (!ds.IsDBNull(40)) ts.SPM_Min = ds.GetIntField(40);
                                    if (!ds.IsDBNull(41)) ts.NormalizedPower = ds.GetDoubleField(41);
                                } catch (Exception) { }
                            }
                            ds.Dispose();
                        }
                        cmd.Dispose();
                    }
                } finally {
                    _db.ConnectionMutex.ReleaseMutex();
                }
                // The result is cached even when no row was found (PID -1), so statistics written
                // after the first read are not seen by this instance.
                stats = ts;
                statsLoaded = true;
            }
            return ts;
        }

        // Lazy loading of times in pulse area
        public int TimeBelowPulseArea { get { loadTimeInPulseArea(); return _timeBelowPulseArea; } }
        public int TimeAbovePulseArea { get { loadTimeInPulseArea(); return _timeAbovePulseArea; } }
        public int TimeBetweenPulseArea { get { loadTimeInPulseArea(); return _timeBetweenPulseArea; } }
        public int TimeTotalWithPulseArea { get { loadTimeInPulseArea(); return _timeTotalWithPulseArea; } }
        public int TimeWithPulse { get { loadTimeInPulseArea(); return _timeWithPulse; } }
        /// <summary>
        /// Each percentage divides a count of distinct PointInTime values by Duration: 900 of 1800
        /// gives 50. A Duration of 0 yields NaN or infinity from double division instead of
        /// throwing.
        /// </summary>
        public double BetweenPulseAreaInPercent { get { return (((double)TimeBetweenPulseArea) / ((double)fduration)) * 100; } }
        public double AbovePulseAreaInPercent { get { return (((double)TimeAbovePulseArea) / ((double)fduration)) * 100; } }
        public double BelowPulseAreaInPercent { get { return (((double)TimeBelowPulseArea) / ((double)fduration)) * 100; } }
        public double WithPulsePercent { get { return (((double)TimeWithPulse) / ((double)fduration)) * 100; } }
        /// <summary>
        /// Reading this triggers the pulse-area query if it has not run yet.
        /// </summary>
        public bool WithPulseArea { get { return TimeTotalWithPulseArea > 0; } }

        private void loadTimeInPulseArea() {
            // Runs at most once per instance while the database is open; with a closed database
            // the times stay 0 and the query is tried again on the next read.
            if (!_timeInPulseAreaLoaded && _db.isOpen()) {
                try {
                    _db.ConnectionMutex.WaitOne();
                    // Each subquery counts distinct PointInTime values, so several points at the
                    // same time count once. Comparisons are strict: with an area of 120 to 150, a
                    // pulse of exactly 120 or 150 counts in Total but in none of Above, Below or
                    // Between. withPulse counts times with a pulse above 1 whether or not an area
                    // was set.
                    string query = "SELECT (SELECT COUNT(*) FROM (SELECT PointInTime FROM TrainingData WHERE PID = ? AND WithPulseArea = 1 GROUP BY PointInTime)) As Total, ";
                    query += "(SELECT COUNT(*) FROM (SELECT PointInTime FROM TrainingData WHERE PID = ? AND WithPulseArea = 1 AND Pulse > PulseAreaMax GROUP BY PointInTime))  as Above, ";
                    query += "(SELECT COUNT(*) FROM (SELECT PointInTime FROM TrainingData WHERE PID = ? AND WithPulseArea = 1 AND Pulse < PulseAreaMin GROUP BY PointInTime)) as below, ";
                    query += "(SELECT COUNT(*) FROM (SELECT PointInTime FROM TrainingData WHERE PID = ? AND WithPulseArea = 1 AND Pulse > PulseAreaMin AND Pulse < PulseAreaMax GROUP BY PointInTime)) as betw, ";
                    query += "(SELECT COUNT(*) FROM (SELECT PointInTime FROM TrainingData WHERE PID = ? AND Pulse > 1 GROUP BY PointInTime)) as withPulse ";
                    SQLPreparedCommand cmd = _db.Connection.PrepareCommand(query);
                    if (cmd != null) {
                        cmd.Reset();
                        // The same fid is bound to all five placeholders, one for each subquery.
                        cmd.BindIntValue(0, fid);
                        cmd.BindIntValue(1, fid);
                        cmd.BindIntValue(2, fid);
                        cmd.BindIntValue(3, fid);
                        cmd.BindIntValue(4, fid);
                        SQLDataSet ds = cmd.ExecuteWR();
                        if (ds != null) {
                            if (!ds.Eof()) {
                                _timeTotalWithPulseArea = ds.GetIntField(0);
                                _timeAbovePulseArea = ds.GetIntField(1);
                                _timeBelowPulseArea = ds.GetIntField(2);
                                _timeBetweenPulseArea = ds.GetIntField(3);
                                _timeWithPulse = ds.GetIntField(4);
                            }
                            ds.Dispose();
                        }
                        cmd.Dispose();
                    }
                } finally {
                    _db.ConnectionMutex.ReleaseMutex();
                    // The flag is set in finally, so a failed query is not retried and the times
                    // stay 0.
                    _timeInPulseAreaLoaded = true;
                }
            }
        }

        private void setNotice(string notice) {
            // The note is stored at once; the training must already have its row for this write to
            // belong to it.
            fnotice.Note = notice;
            _db.updateNotice(this);
        }

        private IPNTestResult getIPN() {
            // Returns the current object without loading it; loadIPN or fromBinary fill it.
            return fipn;
        }

        /// <summary>
        /// Runs once before the type is first used. Each column is described by name, SQL type,
        /// default text and two flags, of which the first is true only for ID.
        /// </summary>
        static Training() {
            List<DBTableColumn> cols = new List<DBTableColumn>();
            cols.Add(new DBTableColumn("ID", "INTEGER", "NULL", true, true));
            cols.Add(new DBTableColumn("PID", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("Created", "TEXT", "NULL", false, true));
            cols.Add(new DBTableColumn("Distance", "REAL", "NULL", false, true));
            cols.Add(new DBTableColumn("Duration", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("EnergyUse", "REAL", "NULL", false, true));
            cols.Add(new DBTableColumn("Name", "TEXT", "NULL", false, true));
            cols.Add(new DBTableColumn("DeviceID", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("CourseID", "TEXT", "NULL", false, true));
            cols.Add(new DBTableColumn("CourseType", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("WithPWC", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("StepHeight", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("StepWidth", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("TargetPulse", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("MaxPulse", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("ResultMode", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("PWCResult", "REAL", "NULL", false, true));
            cols.Add(new DBTableColumn("UserWeight", "REAL", "NULL", false, true));
            cols.Add(new DBTableColumn("UserAge", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("RecoveryAvailable", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("RecoveryStartPulse", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("RecoveryEndPulse", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("RecoveryDifference", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("RecoveryNote", "REAL", "NULL", false, true));
            cols.Add(new DBTableColumn("realisticCalculation", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("PowerFactor", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("UseGeoCoord", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("GearSet", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("UseAutoPower", "INTEGER", "NULL", false, true));
            cols.Add(new DBTableColumn("RaceDatabaseID", "INTEGER", "NULL", false, true));
            // Defaults of -1 for positions and, below, headwind and route points equal the
            // constructors' unset values.
            cols.Add(new DBTableColumn("StartPosition", "REAL", "-1", false, true));
            cols.Add(new DBTableColumn("TargetPosition", "REAL", "-1", false, true));
            cols.Add(new DBTableColumn("WithIPN", "INTEGER", "0", false, true));
            // The column default is 1000, while new objects start with DB.SOFTWARE_VERSION.
            cols.Add(new DBTableColumn("SoftwareVersion", "INTEGER", "1000", false, true));
            cols.Add(new DBTableColumn("UploadedToTalvaTix", "INTEGER", "0", false, true));
            cols.Add(new DBTableColumn("DeviceKI", "TEXT", "''", false, true));
            cols.Add(new DBTableColumn("DeviceCA", "TEXT", "''", false, true));
            cols.Add(new DBTableColumn("CreatedUTC", "TEXT", "NULL", false, true));
            cols.Add(new DBTableColumn("DeviceSN", "TEXT", "''", false, true));
            cols.Add(new DBTableColumn("DeviceVE", "INTEGER", "0", false, true));
            cols.Add(new DBTableColumn("GUID", "TEXT", "NULL", false, true));
            cols.Add(new DBTableColumn("SyncVersion", "INTEGER", "0", false, true));
            cols.Add(new DBTableColumn("Strokes", "INTEGER", "0", false, true));
            cols.Add(new DBTableColumn("FunctionalThresholdPower", "INTEGER", "0", false, true));
            cols.Add(new DBTableColumn("FunctionalThresholdPowerTest", "INTEGER", "0", false, true));
            cols.Add(new DBTableColumn("RLVSpeedFactor", "REAL", "1", false, true));
            cols.Add(new DBTableColumn("HeadwindDirection", "REAL", "-1", false, true));
            cols.Add(new DBTableColumn("HeadwindSpeed", "REAL", "-1", false, true));
            cols.Add(new DBTableColumn("RouteStartPointID", "INTEGER", "-1", false, true));
            cols.Add(new DBTableColumn("RouteEndPointID", "INTEGER", "-1", false, true));
            Columns = cols;

            // The placeholder track cache is created here, together with the column list.
            _tempTracks = new Dictionary<ulong, Track>();
        }

        /// <summary>
        /// Shared by every instance and every database and keyed by course id; nothing in this
        /// class removes entries.
        /// </summary>
        static Dictionary<ulong, Track> _tempTracks;
        /// <summary>
        /// Set by getStatistics after a query on an open database; copied by copyFrom along with
        /// stats.
        /// </summary>
        private bool statsLoaded;
        private TrainingStats stats;
        // Pulse Area Chachted values
        private bool _timeInPulseAreaLoaded;
        /// <summary>
        /// Results of loadTimeInPulseArea, valid once _timeInPulseAreaLoaded is true and 0 before
        /// that.
        /// </summary>
        private int _timeBelowPulseArea;
        private int _timeAbovePulseArea;
        private int _timeBetweenPulseArea;
        private int _timeTotalWithPulseArea;
        private int _timeWithPulse;

        // Local values
        private DateTime fcreated;
        private DateTime fcreatedUTC;
        private double fdistance;
        private int fduration;
        private double fenergyuse;
        private int fstrokes;
        /// <summary>
        /// -1 until the database assigns a row, and -1 again after deleteObject.
        /// </summary>
        private int fid;
        /// <summary>
        /// Drawn new in the constructors and replaced by imports; GetHashCode uses it.
        /// </summary>
        private string fguid;
        private long fsyncVersion;
        private string fname;
        // Deviceinformation
        private int pid;
        private int fdeviceid;
        // Course data
        private string fcourseid;
        private Common.CourseType fcourseType;
        // PWC
        private bool withPWC;
        private int stepHeight;
        private int stepWidth;
        private int targetPulse;
        private int maxPulse;
        private Common.PWCResultMode resultMode;
        private double pwcResult;
        private double userWeight;
        private int userAge;
        // Pro
        private bool realCalc;
        private int powerFactor;

        /// <summary>
        /// -1 means unset. ContinueDistance adds the start position only when it is positive.
        /// </summary>
        private double fstartPosition;
        private double ftargetPosition;
        private int routeStartPointID;
        private int routeEndPointID;

        // New Power Settings
        private double headwindSpeed;
        private double headwindDirection;

        private bool withIPN;
        private int functionalThresholdPower;
        private bool functionalThresholdPowerTest;

        private double rlvSpeedFactor;
        private bool useGeoCoord;
        private Common.GearSet fgearSet;
        private bool useAutoPower;
        // Recovery
        private bool fRecAvail;
        private double fRecNote;
        private int fRecStart;
        private int fRecEnd;
        private int fRecDiff;
        // Race Database
        private long _raceDatabaseID;
        // Software
        private int _softwareVersion;
        private bool fuploadedToKettFit;
        private string fdeviceKI;
        private string fdeviceCA;
        private string fdeviceSN;
        private int fdeviceVE;
        // Notices
        TrainingNotice fnotice;
        /// <summary>
        /// The IPN result; null in copies made by copyFrom, and replaced by fromBinary.
        /// </summary>
        IPNTestResult fipn;

        // Track Options
        private Track ftrack;

        // Imorted data stlored here until saved
        List<TrainingData> dataPoints;
        /// <summary>
        /// These imported lists are filled only by fromBinary and written by importTraining;
        /// fromXml stores its lists directly instead.
        /// </summary>
        List<TrainingCoolDown> coolDownData;
        List<ContinuedTraining> continueData;
    }
}
