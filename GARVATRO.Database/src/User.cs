/*
 * Holds one user's profile and training preferences and moves it between the database, XML and a
 * versioned binary message. Instances start either from the defaults of clear() or as copies made
 * by copyFrom(). Most persistence goes through the DB object held in _db, which every load, update
 * and query uses. toXml and fromXML form one round trip that also carries trainings, and fromXML
 * ends by creating the user and attaching the parsed trainings to it. toBinary and fromBinary form
 * a second round trip whose field order must match exactly, after which importData writes the
 * imported settings, zones and weights.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

using PELLERIX.CommonPCL;
using PELLERIX.DAL;

using PELLERIX.BinaryPCL;

namespace GARVATRO.Database
{
	/// <summary>
	/// Benutzer
	/// </summary>
    public class User : PELLERIX.CommonPCL.PropertyNotifyBase
    {
        /// <summary>
        /// Column schema of the user table. The static constructor at the end of this class fills
        /// it once, before any User is used.
        /// </summary>
        internal static List<DBTableColumn> Columns;

		/// <summary>
		/// Database this instance loads from and saves to. Only the constructors set it, and the
		/// parameterless one uses the shared DB.Instance. copyFrom leaves it alone, so a copy can
		/// be bound to a different database than its source.
		/// </summary>
		private DB _db;												// DB object

        internal const string TableName = "User";
		private DateTime fbirthday;									// birthday

		private string fcity;										// city
		private Common.EnergyUnit fenergyUnit;					// energy unit
		private string fexportDir;
		private string ffirstname;									// firstname
        private string ffolderName;                                 // last used folder name
        private string falias;                                      // Alias Name (für Spielzeuge und Co - statt des richtigen Namen kann ein Alias vergeben werden)
        private string fguid;                                       // Guid, eindeutige Identifikation (für die Synchronisation)
        /// <summary>
        /// updateTrainingSettings, updateZones and addUserWeight set this to 0 on the object after
        /// their writes, and clear() also starts it at 0.
        /// </summary>
        private long fsyncVersion;                                  // Syncversionsnummer
        private long flastSyncVersion;                              // Syncversionsnummer
        private bool fSyncUser;                                     // User wird synchronisiert

		private Common.UserGender fgender;						// gender
		private double fheight;										// height
		private int fid;											// dataset ID
		private Common.MemorySlot fmemorySlot;					// memory slot
		private string fname;										// name
		private string fpassword;									// password (MD5)
		private int fpid;											// group ID
		private Common.RouteUnit frouteUnit;					// distance unit
        private Common.SpeedUnit fspeedUnit;                    // speed unit Ergometer
        private Common.SpeedUnit fspeedUnitTreadmill;           // speed unit Laufband
        private Common.SpeedUnit fspeedUnitCross;               // speed unit Stepper/Cross
        private Common.SpeedUnit fspeedUnitRower;               // speed unit Rudergerät
		private string fstreet;										// street
		private double fweight;										// weight
		private int flimitPower;									// power limit
		private int flimitPulse;									// pulse limit
        private int fpowerFactor;                                   // Leistungsfaktor (0 bis 100)
		private int flimitSpeed;									// speed limit
	    private int fminLimitPower;                                 // minimum power limit
	    private bool fenableGradeFromPitchCross;                    // Grad zwingend aktiv ?
        private string portalUsername;                              // Nutzername Portal (falls für anderen Namen eingeloggt werden soll)
        private string portalPassword;                              // Passwort Portal (falls für anderen Namen eingeloggt werden soll)
        /// <summary>
        /// Byte form kept next to portalPassword. clear() sets it to null, its setter raises no
        /// change notification, and neither toXml nor toBinary writes it or portalPassword.
        /// </summary>
        private byte[] portalPassword2;                              // Passwort Portal 2 (falls für anderen Namen eingeloggt werden soll)

        private Common.GearSet  fgearSet;                       // neue Gangschaltungsvarianten
        private bool fuseAutoGear;                      // Verwendung der automatischen Gangschaltung (Ergometer)
        private int fmaxPowerAutoGear;                  // maimale Leistung für Gang (Ergometer)

        // Cross !!!
        private int fLimitPowerCross;                                   // Cross - Leistungslimit
        private int fPowerFactorCross;                                  // Leistungsfaktor in % !! (0-100)
        private int fMinLimitPowerCross;                                // min Leistungslimit
        private bool fUseAutoGearCross;                                 // autom. Gangschaltung verwenden
        private int fMaxAutoGearPowerCross;                             // maximale Leistung für autom. Gang

        /// <summary>
        /// A value above 0 overrides the age-based maximum pulse in UsedMaxPulse. The clear()
        /// default of 0 means there is no override.
        /// </summary>
        private int fCustomMaxPulse;
        private int fWeightInputReminder;                               // Reminder aktiviert ja/nein , Reminder für Eingabe des Gewichts in Tagen (für 477 Cross)
        private Common.SportTypeEnum fSportType;                    // Trainingsart eines Benutzers
        private int fidlePulse;                                         // Mindestpuls welcher berücksichtigt wird am Ergometer / 4701, falls dieser unterschritten wird, braucht er länger, blinkt ROT
        /// <summary>
        /// fIncErgoPower, fIncCrossPower and fIncSpeed all start at -1 in clear() and in their
        /// column defaults, so -1 rather than 0 is their starting value.
        /// </summary>
        private int fIncErgoPower;                                      // Power increase
        private int fIncCrossPower;                                     // Power increase
        private double fIncSpeed;                                       // Speed increase

        private string externalKey;                                 // Testcode für Ernährungstest oder andere Geräte

        #region Training settings
        /// <summary>
        /// Stays null until fromXML, fromBinary, the setter or a database load fills it. toXml and
        /// toBinary write it only when it is non-null and Valid.
        /// </summary>
        private UserTrainingSettings trainingSettings;
        #endregion

        #region Polarzones
        /// <summary>
        /// Exported only when it holds exactly five entries. When its flag is set, fromBinary
        /// always reads exactly five zones into it.
        /// </summary>
        private List<UserZone> zones;
        #endregion

        #region User weights
        /// <summary>
        /// Only fromBinary fills this list, and importData reads it to reconcile the stored
        /// weights. clear() and copyFrom do not assign it, so it is null on a user that was not
        /// read from binary.
        /// </summary>
        private List<UserWeight> weightData;
        #endregion

        private string heartRateDevice;
        private bool heartRateDeviceAsSingleSource;

        /// <summary>
        /// copyFrom copies it and clear() resets it, but neither toXml nor toBinary writes it.
        /// </summary>
        private bool isImportedUser;

        /// <summary>
        /// Assigns every instance field from user except _db, trainingSettings and weightData,
        /// which the calling constructor or later loads handle. The copy constructors do not call
        /// clear(), so a field that is added to the class but left out here keeps its type default
        /// in copies. The byte arrays portalPassword2 and _imageData are assigned by reference, so
        /// both users share the same array contents.
        /// </summary>
        private void copyFrom(User user)
		{
			fid = user.fid;

            fguid = user.fguid;
            fsyncVersion = user.fsyncVersion;
            flastSyncVersion = user.flastSyncVersion;
            fSyncUser = user.fSyncUser;
            // Copying the nullable value keeps a mode that was never loaded (null) lazy in the
            // copy as well.
            flastOpMode = user.flastOpMode;

            fbirthday = user.fbirthday;
			fcity = user.fcity;
			fenergyUnit = user.fenergyUnit;
			fexportDir = user.fexportDir;
			ffirstname = user.ffirstname;
			fgender = user.fgender;
			fheight = user.fheight;
			fmemorySlot = user.fmemorySlot;
			fname = user.fname;
			fpassword = user.fpassword;
			fpid = user.fpid;
            frouteUnit = user.frouteUnit;
            fspeedUnit = user.fspeedUnit;
            fspeedUnitCross = user.fspeedUnitCross;
            fspeedUnitTreadmill = user.fspeedUnitTreadmill;
            fspeedUnitRower = user.fspeedUnitRower;
			fstreet = user.fstreet;
			fweight = user.fweight;
			flimitPower = user.flimitPower;
			flimitPulse = user.flimitPulse;
            fpowerFactor = user.fpowerFactor;
			flimitSpeed = user.flimitSpeed;
            ffolderName = user.ffolderName;
            fminLimitPower = user.fminLimitPower;
            fenableGradeFromPitchCross = user.fenableGradeFromPitchCross;
            portalUsername = user.portalUsername;
            portalPassword = user.portalPassword;
            portalPassword2 = user.portalPassword2;
            fgearSet = user.fgearSet;
            fmaxPowerAutoGear = user.fmaxPowerAutoGear;
            fuseAutoGear = user.fuseAutoGear;
            fLimitPowerCross = user.fLimitPowerCross;
            fPowerFactorCross = user.fPowerFactorCross;
            fMinLimitPowerCross = user.fMinLimitPowerCross;
            fUseAutoGearCross = user.fUseAutoGearCross;
            fMaxAutoGearPowerCross = user.fMaxAutoGearPowerCross;
            fCustomMaxPulse = user.fCustomMaxPulse;
            fWeightInputReminder = user.fWeightInputReminder;
            fSportType = user.fSportType;
            fidlePulse = user.fidlePulse;

            fIncErgoPower = user.fIncErgoPower;
            fIncCrossPower = user.fIncCrossPower;
            fIncSpeed = user.fIncSpeed;

            externalKey = user.externalKey;
            falias = user.falias;

            heartRateDevice = user.heartRateDevice;
            heartRateDeviceAsSingleSource = user.heartRateDeviceAsSingleSource;

            this.IsImportedUser = user.isImportedUser;

            functionalThresholdPowerErgo = user.functionalThresholdPowerErgo;
            functionalThresholdPowerCross = user.functionalThresholdPowerCross;
            functionalThresholdPowerRower = user.functionalThresholdPowerRower;

            _imageData = user._imageData;

            _ThemeID = user._ThemeID;

            // A fresh list of new UserZone objects, so adding or removing zones on the copy does
            // not change user.Zones.
            zones = new List<UserZone>();

            foreach( UserZone z in user.Zones ) {
                zones.Add(new UserZone(z));
            }
		}

        /// <summary>
        /// create user
        /// </summary>
        public User()
        {
            // Starts from the defaults of clear(), which include a new GUID and ID -1, so the user
            // is not Valid until it is stored.
            _db = DB.Instance;

            clear();
        }

        /// <summary>
        /// Same defaults as User(), but every read and write goes to the given database.
        /// </summary>
        public User(DB database)
        {
            _db = database;

            clear();
        }

        /// <summary>
        /// Copies all values and keeps the source's database binding.
        /// </summary>
        public User(User user)
        {
            _db = user._db;

            this.copyFrom(user);
        }

        /// <summary>
        /// Copies the values but binds the copy to another database. The copied ID is kept
        /// unchanged.
        /// </summary>
        public User(User user, DB database)
        {
            _db = database;

            this.copyFrom(user);
        }

        /// <summary>
        /// Writes every training with full data and no anonymizing.
        /// </summary>
        public void toXml(System.Xml.XmlWriter writer)
        {
            toXml(writer, null);
        }

        /// <summary>
        /// trainings lists the IDs of the trainings to include. null includes every training, while
        /// an empty list includes none.
        /// </summary>
        public void toXml(System.Xml.XmlWriter writer, List<int> trainings)
        {
            toXml(writer, trainings, false);
        }

        /// <summary>
        /// minimizeData selects the short form described on the full overload below.
        /// </summary>
        public void toXml(System.Xml.XmlWriter writer, List<int> trainings, bool minimizeData)
        {
            toXml(writer, trainings, minimizeData, false);
        }

        /// <summary>
        /// Writes the user's elements into an element the caller has already opened, and does not
        /// open or close a wrapper itself. minimizeData drops device settings, zones and the image,
        /// drops City and Street when they are empty, and writes trainings inline. anonymize uses
        /// PortalUsername for Name and Alias, blanks FirstName, drops City and Street, and writes
        /// today's date as Birthday.
        /// </summary>
        public void toXml(System.Xml.XmlWriter writer, List<int> trainings, bool minimizeData, bool anonymize)
        {
            // A '.' decimal separator keeps Height, Weight and IncSpeed readable by
            // ReadElementContentAsDouble whatever the current culture is. For example, a weight of
            // 72.5 is written as 72.5, not 72,5.
            System.Globalization.NumberFormatInfo numInfo = new System.Globalization.NumberFormatInfo();
            numInfo.NumberDecimalSeparator = ".";

            // GUID is written first and is kept even in anonymized output.
            writer.WriteElementString("GUID", GUID);

            if (!anonymize)
            {
                writer.WriteElementString("Name", Name);
                writer.WriteElementString("FirstName", FirstName);
            }
            else
            {
                writer.WriteElementString("Name", this.PortalUsername);
                writer.WriteElementString("FirstName", "");
            }
            // City is omitted when anonymizing, and in minimized output when it is empty. fromXML
            // leaves a property untouched when its element is missing, so the importing object
            // keeps its own value.
            if (!anonymize && (!minimizeData || City != ""))
            {
                writer.WriteElementString("City", City);
            }
            if (!anonymize && (!minimizeData || Street != ""))
            {
                writer.WriteElementString("Street", Street);
            }
            if (!anonymize)
            {
                writer.WriteElementString("Birthday", Birthday.ToString("yyyy-MM-dd"));
            }
            else
            {
                // Anonymized output carries the export date instead of the real birthday. An
                // importer therefore computes Age 0 and so MaxPulse -1 from it.
                writer.WriteElementString("Birthday", System.DateTime.Now.ToString("yyyy-MM-dd"));
            }

            // The energy unit and export directory appear only in full output.
            if (!minimizeData)
            {
                writer.WriteElementString("EnergyUnit", ((int)EnergyUnit).ToString(numInfo));
                writer.WriteElementString("ExportDir", ExportDir);
            }

            // Gender is written in every mode.
            writer.WriteElementString("Gender", ((int)Gender).ToString(numInfo));

            if (anonymize)
            {
                writer.WriteElementString("Alias", this.PortalUsername);
            }

            if (!minimizeData)
            {
                writer.WriteElementString("Height", Height.ToString(numInfo));
                writer.WriteElementString("MemorySlot", ((int)MemorySlot).ToString(numInfo));
                // The stored MD5 hash is written rather than a clear-text password, and fromXML
                // assigns it straight back to fpassword without hashing it again.
                writer.WriteElementString("Password", fpassword);
                writer.WriteElementString("RouteUnit", ((int)RouteUnit).ToString(numInfo));
                writer.WriteElementString("SpeedUnit", ((int)SpeedUnit).ToString(numInfo));
                writer.WriteElementString("SpeedUnitCross", ((int)SpeedUnitCross).ToString(numInfo));
                writer.WriteElementString("SpeedUnitTreadmill", ((int)SpeedUnitTreadmill).ToString(numInfo));
                writer.WriteElementString("SpeedUnitRower", ((int)SpeedUnitRower).ToString(numInfo));
                writer.WriteElementString("Weight", Weight.ToString(numInfo));
                writer.WriteElementString("LimitPower", LimitPower.ToString(numInfo));
                writer.WriteElementString("LimitPulse", LimitPulse.ToString(numInfo));
                writer.WriteElementString("PowerFactor", PowerFactor.ToString(numInfo));
                writer.WriteElementString("LimitSpeed", LimitSpeed.ToString(numInfo));
                writer.WriteElementString("FolderName", FolderName);
                writer.WriteElementString("MinLimitPower", MinLimitPower.ToString(numInfo));
                // Booleans are written with bool.ToString, giving "True" or "False", and fromXML
                // reads them back through Common.StringToBool.
                writer.WriteElementString("EnableGradeFromPitchCross", EnableGradeFromPitchCross.ToString());
                writer.WriteElementString("PortalUsername", PortalUsername);
                writer.WriteElementString("GearSet", ((int)GearSet).ToString(numInfo));
                writer.WriteElementString("UseAutoGear", UseAutoGear.ToString());
                writer.WriteElementString("MaxAutoGearPower", MaxPowerAutoGear.ToString(numInfo));
                writer.WriteElementString("LimitPowerCross", LimitPowerCross.ToString(numInfo));
                writer.WriteElementString("PowerFactorCross", PowerFactorCross.ToString(numInfo));
                writer.WriteElementString("MinLimitPowerCross", MinLimitPowerCross.ToString(numInfo));
                writer.WriteElementString("UseAutoGearCross", UseAutoGearCross.ToString());
                writer.WriteElementString("MaxAutoGearPowerCross", MaxAutoGearPowerCross.ToString(numInfo));
                writer.WriteElementString("MaxPulse", CustomMaxPulse.ToString(numInfo));
                writer.WriteElementString("WeightInputReminder", this.fWeightInputReminder.ToString());
                writer.WriteElementString("SportType", ((int)fSportType).ToString());
                writer.WriteElementString("IdlePulse", this.fidlePulse.ToString());
                writer.WriteElementString("IncErgoPower", this.fIncErgoPower.ToString());
                writer.WriteElementString("IncCrossPower", this.fIncCrossPower.ToString());
                writer.WriteElementString("IncSpeed", this.fIncSpeed.ToString(numInfo));
                writer.WriteElementString("ExternalKey", this.externalKey);
                writer.WriteElementString("HeartRateDevice", this.heartRateDevice);
                writer.WriteElementString("HeartRateDeviceAsSingleSource", this.heartRateDeviceAsSingleSource.ToString());
                // Skipped when anonymizing because Alias was already written above from
                // PortalUsername. Writing it here as well would give fromXML two Alias elements.
                if (!anonymize)
                {
                    writer.WriteElementString("Alias", this.falias);
                }
                writer.WriteElementString("FunctionalThresholdPowerErgo", this.functionalThresholdPowerErgo.ToString());
                writer.WriteElementString("FunctionalThresholdPowerCross", this.functionalThresholdPowerCross.ToString());
                writer.WriteElementString("FunctionalThresholdPowerRower", this.functionalThresholdPowerRower.ToString());

                // The image goes out as Base64, and fromXML decodes it again in 1000-byte chunks.
                if (_imageData != null)
                {
                    writer.WriteElementString("ImageData", Convert.ToBase64String(_imageData));
                }

                // Settings that exist but are not Valid produce no TrainingSettings element.
                if ((trainingSettings != null) && trainingSettings.Valid)
                {
                    writer.WriteStartElement("TrainingSettings");
                    trainingSettings.toXml(writer);
                    writer.WriteEndElement();
                }

                loadZones();            // IMPORTANT !! - else it comes with a exchanged import user object to trouble because of empty zones in ZonesManager

                // Zones are written only when exactly five are loaded. Any other count, including
                // zero, writes no Zones element, and fromXML then leaves the user with an empty
                // zone list.
                if (this.zones.Count == 5)
                {
                    writer.WriteStartElement("Zones");
                    foreach (UserZone zone in this.zones)
                    {
                        writer.WriteStartElement("Zone");
                        zone.toXml(writer);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }

            // Trainings runs a database query, so it is read once into tr rather than on every
            // loop pass.
            List<Training> tr = Trainings;
            for (int i = 0; i < tr.Count; i++)
            {
                // With trainings set to [3, 7], only the trainings whose ID is 3 or 7 are written.
                // A null list writes all of them.
                if ((trainings == null) || trainings.Contains(tr[i].ID))
                {
                    // Minimized output nests each training's elements directly inside its Training
                    // element.
                    if (minimizeData)
                    {
                        writer.WriteStartElement("Training");
                        tr[i].toXml(writer, minimizeData);
                        writer.WriteEndElement();
                    }
                    else
                    {
                        // Full output serializes each training as an XML document of its own into
                        // a string and stores that text as CDATA inside the outer Training
                        // element. Its markup is therefore not parsed as part of the user's
                        // document, and fromXML detects the CDATA node to parse it separately.
                        StringBuilder trainingXml = new StringBuilder();

                        XmlWriterSettings xws = new XmlWriterSettings();
                        xws.Encoding = new UTF8Encoding(false);

                        XmlWriter w = XmlWriter.Create(trainingXml, xws);
                        w.WriteStartDocument();
                        w.WriteStartElement("Training");
                        tr[i].toXml(w);
                        w.WriteEndElement();
                        w.WriteEndDocument();
                        w.Flush();
                        // The inner writer is flushed and disposed before the StringBuilder is
                        // read, so the buffered text is complete.
                        w.Dispose();

                        w = null;

                        writer.WriteStartElement("Training");
                        writer.WriteCData(trainingXml.ToString());
                        writer.WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// Reads user elements until the end of the stream, assigning each known element through
        /// its property. It then creates a new row under the group given by ParentID as it stood
        /// before the call, since no parent element is read. Unknown elements are stepped over one
        /// node at a time, so their children are visited too, and a child with a known name is read
        /// like a user element. Returns false when create gives a negative ID.
        /// </summary>
        public bool fromXML(XmlReader reader)
        {
            UserTrainingSettings ts = null;
            // Zones from an earlier state are dropped so that only zones read here remain. Every
            // constructor assigns the list through clear() or copyFrom(), so it is never null
            // here.
            zones.Clear();

            // Trainings are collected here and saved only after the user row exists, because each
            // one needs this user's ID as its parent.
            List<Training> tr = new List<Training>();

            // Every branch must advance the reader or the loop never ends. ReadElementContentAs*
            // and ReadOuterXml move past the element, and the other branches call Read().
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "GUID":
                            // An imported GUID replaces the one clear() generated.
                            this.GUID = reader.ReadElementContentAsString();
                            break;
                        case "Name":
                            Name = reader.ReadElementContentAsString();
                            break;
                        case "FirstName":
                            FirstName = reader.ReadElementContentAsString();
                            break;
                        case "City":
                            City = reader.ReadElementContentAsString();
                            break;
                        case "Street":
                            Street = reader.ReadElementContentAsString();
                            break;
                        case "Birthday":
                            // An unparsable date keeps the previous Birthday. The exception filter
                            // lets the exception propagate once the reader itself is in the error
                            // state.
                            try
                            {
                                Birthday = Convert.ToDateTime(reader.ReadElementContentAsString());
                            }
                            catch (Exception) when (reader.ReadState != ReadState.Error) { }
                            break;
                        case "EnergyUnit":
                            EnergyUnit = (Common.EnergyUnit)reader.ReadElementContentAsInt();
                            break;
                        case "ExportDir":
                            ExportDir = reader.ReadElementContentAsString();
                            break;
                        case "Gender":
                            Gender = (Common.UserGender)reader.ReadElementContentAsInt();
                            break;
                        case "Height":
                            Height = reader.ReadElementContentAsDouble();
                            break;
                        case "MemorySlot":
                            MemorySlot = (Common.MemorySlot)reader.ReadElementContentAsInt();
                            break;
                        case "Password":
                            fpassword = reader.ReadElementContentAsString();
                            break;
                        case "RouteUnit":
                            RouteUnit = (Common.RouteUnit)reader.ReadElementContentAsInt();
                            break;
                        case "SpeedUnit":
                            SpeedUnit = (Common.SpeedUnit)reader.ReadElementContentAsInt();
                            break;
                        case "SpeedUnitCross":
                            SpeedUnitCross = (Common.SpeedUnit)reader.ReadElementContentAsInt();
                            break;
                        case "SpeedUnitRower":
                            SpeedUnitRower = (Common.SpeedUnit)reader.ReadElementContentAsInt();
                            break;
                        case "SpeedUnitTreadmill":
                            SpeedUnitTreadmill = (Common.SpeedUnit)reader.ReadElementContentAsInt();
                            break;
                        case "Weight":
                            Weight = reader.ReadElementContentAsDouble();
                            break;
                        case "LimitPower":
                            LimitPower = reader.ReadElementContentAsInt();
                            break;
                        case "LimitPulse":
                            LimitPulse = reader.ReadElementContentAsInt();
                            break;
                        case "PowerFactor":
                            PowerFactor = reader.ReadElementContentAsInt();
                            break;
                        case "LimitSpeed":
                            LimitSpeed = reader.ReadElementContentAsInt();
                            break;
                        case "FolderName":
                            FolderName = reader.ReadElementContentAsString();
                            break;
                        case "MinLimitPower":
                            MinLimitPower = reader.ReadElementContentAsInt();
                            break;
                        case "EnableGradeFromPitchCross":
                            EnableGradeFromPitchCross = Common.StringToBool(reader.ReadElementContentAsString());
                            break;
                        case "PortalUsername":
                            PortalUsername = reader.ReadElementContentAsString();
                            break;
                        case "GearSet":
                            GearSet = (Common.GearSet)reader.ReadElementContentAsInt();
                            break;
                        case "UseAutoGear":
                            UseAutoGear = Common.StringToBool(reader.ReadElementContentAsString());
                            break;
                        case "MaxAutoGearPower":
                            MaxPowerAutoGear = reader.ReadElementContentAsInt();
                            break;
                        case "LimitPowerCross":
                            LimitPowerCross = reader.ReadElementContentAsInt();
                            break;
                        case "PowerFactorCross":
                            PowerFactorCross = reader.ReadElementContentAsInt();
                            break;
                        case "MinLimitPowerCross":
                            MinLimitPowerCross = reader.ReadElementContentAsInt();
                            break;
                        case "UseAutoGearCross":
                            UseAutoGearCross = Common.StringToBool(reader.ReadElementContentAsString());
                            break;
                        case "MaxAutoGearPowerCross":
                            MaxAutoGearPowerCross = reader.ReadElementContentAsInt();
                            break;
                        case "MaxPulse":
                            CustomMaxPulse = reader.ReadElementContentAsInt();
                            break;
                        case "WeightInputReminder":
                            this.WeightInputReminder = reader.ReadElementContentAsInt();
                            break;
                        case "SportType":
                            this.SportType = (Common.SportTypeEnum)reader.ReadElementContentAsInt();
                            break;
                        case "IdlePulse":
                            this.IdlePulse = reader.ReadElementContentAsInt();
                            break;
                        case "IncErgoPower":
                            this.IncreaseErgoPower = reader.ReadElementContentAsInt();
                            break;
                        case "IncCrossPower":
                            this.IncreaseCrossPower = reader.ReadElementContentAsInt();
                            break;
                        case "IncSpeed":
                            this.IncreaseSpeed = reader.ReadElementContentAsDouble();
                            break;
                        case "ExternalKey":
                            this.ExternalKey = reader.ReadElementContentAsString();
                            break;
                        case "Alias":
                            this.Alias = reader.ReadElementContentAsString();
                            break;
                        case "FunctionalThresholdPowerErgo":
                            functionalThresholdPowerErgo = reader.ReadElementContentAsInt();
                            break;
                        case "FunctionalThresholdPowerCross":
                            functionalThresholdPowerCross = reader.ReadElementContentAsInt();
                            break;
                        case "FunctionalThresholdPowerRower":
                            functionalThresholdPowerRower = reader.ReadElementContentAsInt();
                            break;
                        case "HeartRateDevice":
                            this.HeartRateDevice = reader.ReadElementContentAsString();
                            break;
                        case "HeartRateDeviceAsSingleSource":
                            heartRateDeviceAsSingleSource = Common.StringToBool(reader.ReadElementContentAsString());
                            break;
                        // ReadElementContentAsBase64 decodes up to 1000 bytes per call and returns
                        // 0 at the end of the element, leaving the reader after it. The chunks are
                        // collected in a MemoryStream and then copied out into _imageData.
                        case "ImageData":
                            {
                                MemoryStream ms = new MemoryStream();
                                BinaryWriter bw = new BinaryWriter(ms);
                                int dataLength = 0;
                                byte[] buffer = new byte[1000];

                                while ((dataLength = reader.ReadElementContentAsBase64(buffer, 0, 1000)) > 0)
                                {
                                    bw.Write(buffer, 0, dataLength);
                                }
                                ms.Position = 0;
                                _imageData = new byte[ms.Length];
                                ms.Read(_imageData, 0, (int)ms.Length);
                                bw.Dispose();
                                ms.Dispose();
                            }
                            break;
                        // Settings are parsed into a local variable and applied only after create,
                        // once their PID can be set to the new ID.
                        case "TrainingSettings":
                            {
                                ts = new UserTrainingSettings();
                                ts.fromXML(reader.ReadSubtree());
                            }
                            break;
                        case "Zones":
                            {
                                // A subtree reader confines this loop to the Zones element. Each
                                // Zone child gets a subtree reader of its own, and any other node
                                // is skipped one read at a time.
                                XmlReader sub = reader.ReadSubtree();
                                while (!sub.EOF)
                                {
                                    if (sub.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        if (sub.Name == "Zone")
                                        {
                                            UserZone zone = new UserZone();
                                            zone.fromXML(sub.ReadSubtree());
                                            zones.Add(zone);
                                        }
                                        else
                                        {
                                            sub.Read();
                                        }
                                    }
                                    else
                                    {
                                        sub.Read();
                                    }
                                }
                                sub.Dispose();
                            }
                            break;
                        // Accepts both forms that toXml produces: a Training element holding a
                        // CDATA or text document, and a Training element with its fields inline.
                        // ReadOuterXml first copies the whole element, which also advances the
                        // main reader, and the copy is reparsed from a UTF-8 stream.
                        case "Training":
                            try
                            {
                                Training t = new Training(_db);

                                string trainingXml = reader.ReadOuterXml();

                                MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(trainingXml));
                                XmlReader tr1 = XmlReader.Create(ms);
                                tr1.ReadToFollowing("Training");

                                // cDataFound records whether the embedded-document form was
                                // handled. The scan stops at the first child element, which marks
                                // the inline form.
                                bool cDataFound = false;
                                if (tr1.Name == "Training")
                                {
                                    while (tr1.Read())
                                    {
                                        if (tr1.NodeType == XmlNodeType.CDATA || tr1.NodeType == XmlNodeType.Text)
                                        {
                                            cDataFound = true;
                                            // toXml writes each training as a document, so its XML declaration
                                            // is dropped before the text is wrapped.
                                            string cValue = tr1.Value.StartsWith("<?xml") ? tr1.Value.Substring(tr1.Value.IndexOf("?>") + 2) : tr1.Value;
                                            // The text is wrapped in a Training root so it parses
                                            // as one document, and t.fromXml receives a Training
                                            // subtree.
                                            string cData = "<Training>" + cValue + "</Training>";
                                            MemoryStream ms1 = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(cData));

                                            XmlReader tr2 = XmlReader.Create(ms1);

                                            while (tr2.Read())
                                            {
                                                if (tr2.Name == "Training")
                                                {
                                                    t.fromXml(tr2.ReadSubtree());
                                                    tr.Add(t);
                                                }
                                            }
                                            tr2.Dispose();
                                            ms1.Dispose();
                                        }
                                        else if (tr1.NodeType == System.Xml.XmlNodeType.Element)
                                        {
                                            break;
                                        }
                                    }
                                }
                                tr1.Dispose();

                                // Inline form: the copied element is reparsed from the start of
                                // the same buffer.
                                if (!cDataFound)
                                {
                                    ms.Position = 0;
                                    XmlReader tr2 = XmlReader.Create(ms);
                                    tr2.ReadToFollowing("Training");

                                    t.fromXml(tr2.ReadSubtree());
                                    tr.Add(t);

                                    tr2.Dispose();
                                }

                                tr1.Dispose();
                                ms.Dispose();
                            }
                            catch (Exception) when (reader.ReadState != ReadState.Error) {}
                            break;
                        default:
                            reader.Read();
                            break;
                    }
                }
                else
                {
                    // Text, whitespace and end-element nodes between the elements are stepped
                    // over.
                    reader.Read();
                }
            }

            // create sets Name and ParentID, inserts a row and returns fid as it stands
            // afterwards. Parent loads the group from the database by the current ParentID.
            if (create(Name, Parent) > -1)
            {
                if (ts != null)
                {
                    // Settings receive the new ID as their PID before they are stored, and
                    // updateTrainingSettings also resets SyncVersion to 0.
                    ts.PID = ID;
                    this.trainingSettings = ts;
                    updateTrainingSettings();
                }

                foreach (Training t in tr)
                {
                    // Each training is moved under the new user and saved through updateTraining.
                    t.ParentID = this.ID;
                    _db.updateTraining(t);
                }

                return true;
            }
            return false;
        }

		/// <summary>
		/// erstellt ein BinMsg Objekt aus dem User Objekt
		/// </summary>
		/// <returns>BinMsg Objekt</returns>
		public BinMsgIOV2 toBinary()
		{

			// Builds the outer message (type 0 plus the export version) and, inside it, the user
			// message (type 1 plus the same version) holding the profile fields. fromBinary reads
			// everything in exactly this order, so a new field must be appended at the end here
			// and read there behind a higher version check.
			BinMsgIOV2 binTop = new BinMsgIOV2();
			binTop.initWriter();
			binTop.writeMessageType(0);
			binTop.writeShortValue((short)Common.BinaryExportVersion);

			BinMsgIOV2 bin = new BinMsgIOV2();
			bin.initWriter();
			bin.writeMessageType(1);
			bin.writeShortValue((short)Common.BinaryExportVersion);
            bin.writeStringValue(this.GUID);
			bin.writeStringValue(Name);
			bin.writeStringValue(FirstName);
			bin.writeStringValue(City);
			bin.writeStringValue(Street);
			bin.writeStringValue(Birthday.ToString("yyyy-MM-dd"));
			bin.writeIntValue((int)EnergyUnit);
			bin.writeIntValue((int)Gender);
            bin.writeStringValue(PortalUsername);
			bin.writeFloatValue((float)Height);
			bin.writeIntValue((int)MemorySlot);
			bin.writeStringValue(fpassword);
			bin.writeIntValue((int)RouteUnit);
			bin.writeIntValue((int)SpeedUnit);
			bin.writeFloatValue((float)Weight);
			bin.writeIntValue(LimitPower);
			bin.writeIntValue(LimitPulse);
			bin.writeBoolValue(true);           // used to be realisticCalculation, which is not used anymore!
			bin.writeIntValue(PowerFactor);
			bin.writeIntValue(LimitSpeed);
			bin.writeIntValue(MinLimitPower);
            bin.writeBoolValue(EnableGradeFromPitchCross);
            bin.writeIntValue((int)GearSet);
            bin.writeBoolValue(UseAutoGear);
            bin.writeIntValue(MaxPowerAutoGear);
            bin.writeIntValue(LimitPowerCross);
            bin.writeBoolValue(true);           // used to be realisticCalculationCross
            bin.writeIntValue(PowerFactorCross);
            bin.writeIntValue(MinLimitPowerCross);
            bin.writeBoolValue(UseAutoGearCross);
            bin.writeIntValue(MaxAutoGearPowerCross);
            bin.writeIntValue(this.CustomMaxPulse);
            bin.writeIntValue(fWeightInputReminder);
            bin.writeIntValue((int)fSportType);
            bin.writeIntValue(this.fidlePulse);
            bin.writeStringValue(Alias);
            bin.writeStringValue(this.HeartRateDevice);
            bin.writeIntValue(functionalThresholdPowerErgo);
            bin.writeIntValue(functionalThresholdPowerCross);
            bin.writeIntValue(functionalThresholdPowerRower);
            bin.writeIntValue((int)SpeedUnitCross);
            bin.writeIntValue((int)SpeedUnitTreadmill);
            bin.writeIntValue((int)SpeedUnitRower);

            bin.writeIntValue(this.fIncErgoPower);
            bin.writeIntValue(this.fIncCrossPower);
            bin.writeFloatValue((float)this.fIncSpeed);
            bin.writeBoolValue(this.heartRateDeviceAsSingleSource);

			// The inner message is embedded as a single value and then disposed, since it is no
			// longer needed.
			binTop.writeBinMsgIOValue(bin, false);
            bin.Dispose();

            // A boolean flag comes before each optional section, so fromBinary knows whether a
            // nested message follows. Settings are written only when they are present and Valid.
            if ((trainingSettings != null) && trainingSettings.Valid)
            {
                binTop.writeBoolValue(true);
                BinMsgIOV2 tspb = trainingSettings.toBinary();
                binTop.writeBinMsgIOValue(tspb, false);
                tspb.Dispose();
            }
            else
            {
                binTop.writeBoolValue(false);
            }

            loadZones();            // IMPORTANT !! - else it comes with a exchanged import user object to trouble because of empty zones in ZonesManager
            // A true flag is followed by exactly five zone messages. fromBinary reads a fixed
            // count of five, so writing any other number would shift every value after it.
            if (this.zones.Count == 5)
            {
                binTop.writeBoolValue(true);
                for (int i = 0; i < 5; i++)
                {
                    BinMsgIOV2 zonePB = this.zones[i].toBinary();
                    binTop.writeBinMsgIOValue(zonePB, false);
                    zonePB.Dispose();
                }
            }
            else
            {
                binTop.writeBoolValue(false);
            }

            // Weights are written as a count followed by one message each, taken from the database
            // at export time. For example, three stored weights give the integer 3 followed by
            // three messages.
            List<UserWeight> weights = this.UserWeights;
            binTop.writeIntValue(weights.Count);
            foreach (UserWeight uw in weights)
            {
                BinMsgIOV2 weightMsg = uw.toBinary();
                binTop.writeBinMsgIOValue(weightMsg, false);
                weightMsg.Dispose();
            }

            // The image blob comes last, and fromBinary reads it only when the outer version is at
            // least 10005.
            binTop.writeBlobValue(_imageData);

			return binTop;

		}

		/// <summary>
		/// erstellt ein User Objekt aus einem BinMsg Obj
		/// </summary>
		/// <param name="msg">das BinMsg Objekt</param>
		/// <returns>true wenns geklappt hat</returns>
		public bool fromBinary(BinMsgIOV2 msg)
		{
			// Rewinds msg and reads the outer type and version, then the user message, then the
			// optional settings, zones, weights and image, in the order toBinary wrote them.
			// Returns false for a message that is not the outer one or whose version is below
			// 10000. Fields introduced in later versions are read only when the version says they
			// were written; otherwise they keep their current values.
			msg.reset();
			int messageType = msg.getMessageType();
            if (messageType == 0)        // the outer message
            {
                bool bRet = true;
                int version = msg.getShortValue();

                // 10000 is the lowest layout this reader understands. For example, a message with
                // version 9999 returns false without reading anything further.
                if (version >= 10000)
                {
                    BinMsgIOV2 inner = msg.getBinMsgIOValue();        // Holt die Userdaten
                    inner.reset();

                    // When the inner type is not 1, the user fields are skipped, but bRet stays
                    // true and the outer sections are still read.
                    if (inner.getMessageType() == 1)
                    {
                        int version1 = inner.getShortValue();

                        if (version1 >= 10000)
                        {
                            GUID = inner.getStringValue();
                            Name = inner.getStringValue();
                            FirstName = inner.getStringValue();
                            City = inner.getStringValue();
                            Street = inner.getStringValue();
                            // The birthday travels as text, and an unparsable value keeps the
                            // previous Birthday.
                            string bd = inner.getStringValue();
                            try
                            {
                                Birthday = Convert.ToDateTime(bd);
                            }
                            catch (Exception) { }
                            EnergyUnit = (Common.EnergyUnit)inner.getIntValue();
                            Gender = (Common.UserGender)inner.getIntValue();
                            PortalUsername = inner.getStringValue();
                            Height = (double)inner.getFloatValue();
                            MemorySlot = (Common.MemorySlot)inner.getIntValue();
                            fpassword = inner.getStringValue();
                            RouteUnit = (Common.RouteUnit)inner.getIntValue();
                            SpeedUnit = (Common.SpeedUnit)inner.getIntValue();
                            Weight = (double)inner.getFloatValue();
                            LimitPower = inner.getIntValue();
                            LimitPulse = inner.getIntValue();
                            inner.getBoolValue();                   // used to be realisticCalculation, not used anymore
                            PowerFactor = inner.getIntValue();
                            LimitSpeed = inner.getIntValue();
                            MinLimitPower = inner.getIntValue();
                            EnableGradeFromPitchCross = inner.getBoolValue();
                            GearSet = (Common.GearSet)inner.getIntValue();
                            UseAutoGear = inner.getBoolValue();
                            MaxPowerAutoGear = inner.getIntValue();
                            LimitPowerCross = inner.getIntValue();
                            inner.getBoolValue();                   // used to be realisticCalculationCross, not used anymore
                            PowerFactorCross = inner.getIntValue();
                            MinLimitPowerCross = inner.getIntValue();
                            UseAutoGearCross = inner.getBoolValue();
                            MaxAutoGearPowerCross = inner.getIntValue();
                            CustomMaxPulse = inner.getIntValue();
                            WeightInputReminder = inner.getIntValue();
                            SportType = (Common.SportTypeEnum)inner.getIntValue();
                            IdlePulse = inner.getIntValue();
                            Alias = inner.getStringValue();

                            // Each later block is read only when the user message's version is at
                            // least the one that introduced it. For example, a version 10004
                            // message supplies the heart rate device, the threshold powers and the
                            // three speed units, while the increments and the single-source flag
                            // keep their current values.
                            if (version1 >= 10003)
                            {
                                this.HeartRateDevice = inner.getStringValue();
                            }

                            if (version1 >= 10004)
                            {
                                functionalThresholdPowerErgo = inner.getIntValue();
                                functionalThresholdPowerCross = inner.getIntValue();
                                functionalThresholdPowerRower = inner.getIntValue();
                                SpeedUnitCross = (Common.SpeedUnit)inner.getIntValue();
                                SpeedUnitTreadmill = (Common.SpeedUnit)inner.getIntValue();
                                SpeedUnitRower = (Common.SpeedUnit)inner.getIntValue();
                            }

                            if (version1 >= 10006)
                            {
                                IncreaseErgoPower = inner.getIntValue();
                                IncreaseCrossPower = inner.getIntValue();
                                // The float is widened back to double. toBinary narrowed it to
                                // float, so any precision beyond float is lost in the round trip.
                                IncreaseSpeed = inner.getFloatValue();
                            }

                            if (version1 >= 10007)
                            {
                                heartRateDeviceAsSingleSource = inner.getBoolValue();
                            }
                        }
                        else
                        {
                            bRet = false;
                        }
                    }
                    inner.Dispose();

                    bool valueSet = msg.getBoolValue();                 // ob TrainingSettings vorhanden sind
                    if (valueSet)
                    {
                        // trainingSettings is replaced only when the flag is set; otherwise the
                        // existing object stays.
                        BinMsgIOV2 trsinner = msg.getBinMsgIOValue();
                        trainingSettings = new UserTrainingSettings();
                        trainingSettings.fromBinary(trsinner);
                        trsinner.Dispose();
                    }

                    valueSet = msg.getBoolValue();                      // ob Zonenwerte vorhanden sind
                    if (valueSet)
                    {
                        // Existing zones are discarded only when the message actually carries
                        // zones.
                        this.zones.Clear();
                        for (int i = 0; i < 5; i++)
                        {
                            BinMsgIOV2 zonesinner = msg.getBinMsgIOValue();
                            UserZone z = new UserZone();
                            z.fromBinary(zonesinner);
                            zones.Add(z);
                            zonesinner.Dispose();
                        }
                    }

                    // Weights are not written to the database here. They stay in weightData until
                    // importData reconciles them, and a new list replaces any earlier import.
                    weightData = new List<UserWeight>();
                    int c = msg.getIntValue();
                    for (int i = 0; i < c; i++)
                    {
                        UserWeight uw = new UserWeight();
                        BinMsgIOV2 weightMsg = msg.getBinMsgIOValue();
                        uw.fromBinary(weightMsg);
                        weightData.Add(uw);
                        weightMsg.Dispose();
                    }

                    // The image is part of the outer message only from version 10005 on. Older
                    // messages leave _imageData unchanged.
                    if (version >= 10005)
                    {
                        this._imageData = msg.getBlobValue();
                    }
                }
                else
                {
                    bRet = false;
                }

				return bRet;
			}
			return false;
		}

        /// <summary>
        /// schreibt das Userobjekt samt Trainings in die DB
        /// </summary>
        /// <returns>true wenn erfolgreich</returns>
        public bool importData()
        {
            // Inserts the user when it has no valid ID yet, then stores the settings and zones and
            // makes the stored weights match the imported ones. It returns true in every case,
            // including when the insert did not produce a valid ID and nothing else was written.
            if (!Valid)
            {
				_db.newUser(this);
			}
			if (Valid)
            {
                updateTrainingSettings();
                updateZones();

                List<UserWeight> weights = this.UserWeights;
                List<int> weightIDs = new List<int>();
                // Imported weights are matched to stored ones by timestamp. A stored entry with an
                // equal time is kept, and an unmatched imported entry is added. Example: stored
                // entries at times A and B and imported entries at B and C keep B, add C, and the
                // loop below deletes A.
                foreach (UserWeight uw1 in weightData)
                {
                    bool weightFound = false;
                    foreach (UserWeight uw2 in weights)
                    {
                        // Formatting both times to the second ignores sub-second differences.
                        // Weight values are not compared, so a matched stored entry keeps its old
                        // weight.
                        if (uw1.TimeUTC.ToString("yyyy-MM-dd HH:mm:ss") == uw2.TimeUTC.ToString("yyyy-MM-dd HH:mm:ss"))
                        {
                            weightFound = true;
                            weightIDs.Add(uw2.ID);
                            break;
                        }
                    }

                    if (!weightFound)
                    {
                        _db.addUserWeight(this.ID, uw1.TimeUTC, uw1.Weight);
                    }
                }

                // Stored weights that no imported entry matched are deleted. weights was read
                // before the additions, so newly added rows are never in it and are not deleted.
                foreach (UserWeight uw2 in weights)
                {
                    if (!weightIDs.Contains(uw2.ID))
                    {
                        _db.deleteUserWeight(uw2.ID);
                    }
                }
            }
            return true;
        }

		// operators
		public static bool operator == (User u1, User u2)
		{
			// Two nulls are equal and a null never equals a user. Otherwise only the database ID
			// counts, so two unsaved users, both at ID -1 after clear(), compare equal.
			if (((object)u1 == null) && ((object)u2 == null)) {
				return true;
			}
			if (((object)u1 == null) || ((object)u2 == null)) {
				return false;
			}

			return (u1.fid == u2.fid);
		}

		public static bool operator != (User u1, User u2)
		{
			// Mirrors ==: true when exactly one side is null, false when both are null, and
			// otherwise a comparison of IDs.
			if (((object)u1 == null) && ((object)u2 != null)) {
				return true;
			}
			if (((object)u1 != null) && ((object)u2 == null)) {
				return true;
			}
			if (((object)u1 == null) || ((object)u2 == null)) {
				return false;
			}
			return !(u1.fid == u2.fid);
		}

        /// <summary>
        /// Vergleich zweier Benutzer, Aber NUR über die ID !
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a User, including null, is unequal. A User goes on to
            // Equals(User), which compares IDs only.
            if (!(obj is User))
            {
                return false;
            }
            return Equals((User)obj);
        }

        public bool Equals(User user)
        {
            // user must not be null, because its field is read directly.
            return (this.fid == user.fid);
        }

        public override int GetHashCode()
        {
            // Hashes the GUID string. clear() always assigns a new GUID, so a freshly built user
            // has one.
            return GUID.GetHashCode();
        }

        public bool comparePassword(string pw)
        {
            // The candidate is repeated three times before hashing, the same scheme setPassword
            // uses for a non-empty password, so the result can be compared with the stored hash
            // directly. For example, "ab" is hashed as "ababab".
            string _pw = DB.Platform.createMD5(pw + pw + pw);
            if (fpassword != _pw)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// orderBy is passed to the database query as given, and the Trainings property passes
        /// null.
        /// </summary>
        public List<Training> getTrainingData(string orderBy)
        {
            return _db.getUserTrainings(this.fid, orderBy);
        }

        /// <summary>
        /// The view getters and setters below all key their database calls by this user's ID, so an
        /// unsaved user passes -1.
        /// </summary>
        public List<UserView> getUserView( Common.ViewMode mode)
        {
            return _db.getUserView(this.fid, mode);
        }

        public List<UserStatusView> getUserStatusView()
        {
            return _db.getUserStatusView(this.fid);
        }

        public void setUserView( Common.ViewMode mode, List<UserView> uv)
        {
            _db.setUserView(this.fid, mode, uv);
        }

        public void setUserStatusView( List<UserStatusView> usv)
        {
            _db.setUserStatusView(this.fid, usv);
        }

        /// <summary>
        /// Loads row userID into this same object through the ref parameter. The last operation
        /// mode is reset to null first, so it is fetched again for the newly loaded ID instead of
        /// keeping the previous user's value.
        /// </summary>
        public void getUser(int userID)
        {
            User t = this;
            flastOpMode = null;
            _db.getUser(userID, ref t);
        }

        /// <summary>
        /// Hashes the password repeated three times, as comparePassword does. An empty pw repeated
        /// is still empty and is replaced by Common.EMPTY_PASSWORD, so emptyPassword() is true
        /// afterwards, just as after clear().
        /// </summary>
        public void setPassword(string pw)
        {
            string _pw = pw + pw + pw;
            if (_pw == "")
            {
                _pw = Common.EMPTY_PASSWORD;
            }
            fpassword = DB.Platform.createMD5(_pw);
        }

        /// <summary>
        /// Stores an already hashed value unchanged. It pairs with getPasswordDB rather than with
        /// setPassword.
        /// </summary>
        public void setPasswordDB(string pw)
        {
            fpassword = pw;
        }

        public string getPasswordDB()
        {
            return fpassword;
        }

        /// <summary>
        /// Writes the user row, then writes the last operation mode only if it was loaded or set,
        /// so a mode that was never touched is not written.
        /// </summary>
        public void update()
        {
            _db.updateUser(this);
            if (flastOpMode != null)
                _db.setUserLastOpMode(fid, flastOpMode.Value);
        }

        /// <summary>
        /// Stores the settings and then resets SyncVersion to 0 on this object, as updateZones and
        /// addUserWeight also do.
        /// </summary>
        public void updateTrainingSettings()
        {
            _db.updateTrainingSettings(this);
            this.SyncVersion = 0;
        }

        public void loadTrainingSettings()
        {
            _db.loadTrainingSettings(this);
        }

        public void loadZones()
        {
            _db.loadZones(this);
        }

        public void updateZones()
        {
            _db.updateZones(this);
            this.SyncVersion = 0;
        }

        /// <summary>
        /// Sets the name and group, inserts a new row, and stores a pending operation mode only
        /// when the insert produced a positive ID. It returns fid as it stands after newUser, and
        /// fromXML treats a negative result as failure. parent must not be null, because its ID is
        /// read directly.
        /// </summary>
        public int create(string name, UserGroup parent)
        {
            fname = name;
            fpid = parent.ID;

            _db.newUser(this);
            if (flastOpMode != null && fid > 0)
                _db.setUserLastOpMode(fid, flastOpMode.Value);
            return this.fid;
        }

        /// <summary>
        /// After the delete, ID -1 makes Valid false and makes this object compare equal to any
        /// other unsaved user.
        /// </summary>
        public void deleteUser()
        {
            _db.deleteUser(fid);
            fid = -1;
        }

        /// <summary>
        /// Resets the fields to the values of a new, unsaved user: a fresh GUID, ID and parent -1,
        /// the hash of Common.EMPTY_PASSWORD, power factors 80, auto-gear power 200, idle pulse 60
        /// and the increments -1. trainingSettings, weightData and _db are not reset here.
        /// </summary>
        public void clear()
        {
            fguid = System.Guid.NewGuid().ToString();
            fsyncVersion = 0;
            flastSyncVersion = 0;
            fSyncUser = false;
            // null marks the mode as not yet loaded, so LastOpMode fetches it on first use.
            flastOpMode = null;

            // Birthday defaults to now, which gives Age 0 and therefore MaxPulse -1 until a real
            // birthday is set.
            fbirthday = System.DateTime.Now;
            fcity = "";
            fenergyUnit = Common.EnergyUnit.euJ;
            fexportDir = "";
            ffirstname = "";
            fgender = Common.UserGender.ugMale;
            fheight = 0;
            fid = -1;
            fmemorySlot = Common.MemorySlot.msGuest;
            fname = "";
            fpassword = DB.Platform.createMD5(Common.EMPTY_PASSWORD);
            fpid = -1;
            frouteUnit = Common.RouteUnit.ruKM;
            fspeedUnit = Common.SpeedUnit.suRoutePerHour;
            fspeedUnitCross = Common.SpeedUnit.suRoutePerHour;
            fspeedUnitTreadmill = Common.SpeedUnit.suRoutePerHour;
            fspeedUnitRower = Common.SpeedUnit.suRoutePerHour;
            fstreet = "";
            fweight = 0;
            flimitPower = 0;
            flimitPulse = 0;
            flimitSpeed = 0;
            fpowerFactor = 80;
            ffolderName = "";
            fminLimitPower = 0;
            fenableGradeFromPitchCross = true;
            this.portalPassword = "";
            this.portalPassword2 = null;
            this.portalUsername = "";
            fgearSet = Common.GearSet.gsTourenrad;
            fmaxPowerAutoGear = 200;
            fuseAutoGear = false;
            fLimitPowerCross = 0;
            fPowerFactorCross = 80;
            fMinLimitPowerCross = 0;
            fUseAutoGearCross = false;
            fMaxAutoGearPowerCross = 200;
            fCustomMaxPulse = 0;
            fWeightInputReminder = 0;
            fidlePulse = 60;
            fSportType = Common.SportTypeEnum.stNone;
            this.externalKey = "";
            this.falias = "";
            this.heartRateDevice = "";
            this.heartRateDeviceAsSingleSource = false;
            this.isImportedUser = false;
            functionalThresholdPowerErgo = 0;
            functionalThresholdPowerCross = 0;
            functionalThresholdPowerRower = 0;
            zones = new List<UserZone>();
            _imageData = null;
            _ThemeID = 0;
            fIncErgoPower = -1;
            fIncCrossPower = -1;
            fIncSpeed = -1;
        }

        /// <summary>
        /// Compares against the hash of Common.EMPTY_PASSWORD on its own, which is the value both
        /// clear() and setPassword("") store. A password set with any other text gives false.
        /// </summary>
        public bool emptyPassword()
        {
            string _pw = DB.Platform.createMD5(Common.EMPTY_PASSWORD);
            if (fpassword != _pw)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts kilometres to the user's route unit. 10 km stays 10 with ruKM and becomes 6.21
        /// with ruMeilen, and any other unit returns the input unchanged.
        /// </summary>
        public double getDistance(double km)
        {
            if (frouteUnit == Common.RouteUnit.ruKM)
            {
                return km;
            }
            if (frouteUnit == Common.RouteUnit.ruMeilen)
            {
                return km * 0.621;
            }
            return km;
        }

        /// <summary>
        /// Converts km/h to the route unit first and then, unless getBaseValue is set, to the speed
        /// unit chosen for devType. Example with ruKM and 12 km/h: suRoutePerHour gives 12,
        /// suMinutePerRoute gives 5 and suSecondsPerRoute gives 300.
        /// </summary>
        public double getSpeed(double kmh, bool getBaseValue, int devType = 0)
        {
            double speed = (double)kmh;
            // Zero or negative speeds return 0 before any conversion, which also keeps the pace
            // formulas below from dividing by zero.
            if ((double)kmh <= 0)
            {
                return 0;
            }

            if (frouteUnit == Common.RouteUnit.ruKM)
            {
                speed = kmh;
            }
            else if (frouteUnit == Common.RouteUnit.ruMeilen)
            {
                speed = kmh * 0.621;
            }

            // The base value is the speed in route units per hour, with the pace setting ignored.
            // For example, 12 km/h with ruMeilen gives 7.452.
            if (getBaseValue)
            {
                return speed;
            }

            // devType 3, 4 and 5 pick the rower, treadmill and cross units. Every other value,
            // including the default 0, uses fspeedUnit.
            Common.SpeedUnit su = fspeedUnit;
            if (devType == 3)
            {
                su = fspeedUnitRower;
            }
            else if (devType == 4)
            {
                su = fspeedUnitTreadmill;
            }
            else if (devType == 5)
            {
                su = fspeedUnitCross;
            }

            if (su == Common.SpeedUnit.suRoutePerHour)
            {
                return speed;
            }
            else if (su == Common.SpeedUnit.suMinutePerRoute)
            {
                // Pace in minutes per route unit is 60 / speed, so 7.452 per hour gives about 8.05
                // minutes per mile. Seconds use 3600 / speed in the same way.
                return (1 / speed) * 60;
            }
            else if (su == Common.SpeedUnit.suSecondsPerRoute)
            {
                return (1 / speed) * 3600;
            }
            return speed;
        }

        /// <summary>
        /// For euKCal the value is multiplied by 0.2388, so 1000 becomes 238.8. euJ and any other
        /// unit return the input unchanged.
        /// </summary>
        public double getEnergy(double joule)
        {
            if (fenergyUnit == Common.EnergyUnit.euJ)
            {
                return joule;
            }
            if (fenergyUnit == Common.EnergyUnit.euKCal)
            {
                return joule * 0.2388;
            }
            return joule;
        }

        /// <summary>
        /// Runs a fresh database query on every access, so read it once into a local variable
        /// before iterating.
        /// </summary>
        public List<Training> Trainings
        {
            get
            {
                return getTrainingData(null);
            }
        }

        public DateTime Birthday
        {
            get
            {
                return fbirthday;
            }
            set
            {
                fbirthday = value;
                // Age, UsedMaxPulse and MaxPulse are all computed from the birthday, so they are
                // notified along with it.
                OnPropertyChanged(nameof(Birthday));
                OnPropertyChanged(nameof(Age));
                OnPropertyChanged(nameof(UsedMaxPulse));
                OnPropertyChanged(nameof(MaxPulse));
            }
        }

        /// <summary>
		/// City
		/// </summary>
		public string City
		{
			get
			{
				return fcity;
			}
			set
			{
				fcity = value;
				OnPropertyChanged(nameof(City));
			}
		}

		/// <summary>
		/// Energy unit
		/// </summary>
		public Common.EnergyUnit EnergyUnit
		{
			get
			{
				return fenergyUnit;
			}
			set
			{
				fenergyUnit = value;
				OnPropertyChanged(nameof(EnergyUnit));
			}
		}

		/// <summary>
		/// ExportDir
		/// </summary>
		public string ExportDir
		{
			get
			{
				return fexportDir;
			}
			set
			{
				fexportDir = value;
				OnPropertyChanged(nameof(ExportDir));
			}
		}

		/// <summary>
		/// First name
		/// </summary>
		public string FirstName
		{
			get
			{
				return ffirstname;
			}
			set
			{
				ffirstname = value;
				OnPropertyChanged(nameof(FirstName));
                // Fullname is built from the first name and the name, so it is notified here and
                // in the Name setter.
                OnPropertyChanged(nameof(Fullname));
			}
		}

        /// <summary>
        /// Aliasname
        /// </summary>
        public string Alias
        {
            get
            {
                return this.falias;
            }
            set
            {
                falias = value;
                OnPropertyChanged(nameof(Alias));
            }
        }

        /// <summary>
        /// An alias made only of spaces counts as empty. A non-empty alias is returned trimmed,
        /// while Name is returned as stored.
        /// </summary>
        public string GetAliasOrName()
        {
            if (this.falias.Trim() != "")
            {
                return this.falias.Trim();
            }
            return Name;
        }

		/// <summary>
		/// Gender
		/// </summary>
		public Common.UserGender Gender
		{
			get
			{
				return fgender;
			}
			set
			{
				fgender = value;
				OnPropertyChanged(nameof(Gender));
			}
		}

		/// <summary>
		/// Height
		/// </summary>
		public double Height
		{
			get
			{
				return fheight;
			}
			set
			{
				fheight = value;
				OnPropertyChanged(nameof(Height));
                // BMI depends on both height and weight, so both setters raise its notification.
                OnPropertyChanged(nameof(BMI));
			}
		}

		/// <summary>
		/// Dataset ID
		/// </summary>
		public int ID
		{
			get
			{
				return fid;
			}
			set
			{
				// Changing ID directly also changes Valid and equality, both of which depend on
				// this value alone.
				fid = value;
				OnPropertyChanged(nameof(ID));
			}
		}

        /// <summary>
        /// GUID
        /// </summary>
        public string GUID
        {
            get
            {
                return fguid;
            }
            set
            {
                this.fguid = value;
                OnPropertyChanged(nameof(GUID));
            }
        }

        /// <summary>
        /// Syncversion
        /// </summary>
        public long SyncVersion
        {
            get
            {
                return fsyncVersion;
            }
            set
            {
                this.fsyncVersion = value;
                OnPropertyChanged(nameof(SyncVersion));
            }
        }

        /// <summary>
        /// Lastsyncversion
        /// </summary>
        public long LastSyncVersion
        {
            get
            {
                return flastSyncVersion;
            }
            set
            {
                this.flastSyncVersion = value;
                OnPropertyChanged(nameof(LastSyncVersion));
            }
        }

        /// <summary>
        /// SyncUser (Nutzer wird synchronisiert)
        /// </summary>
        public bool SyncUser
        {
            get
            {
                return fSyncUser;
            }
            set
            {
                this.fSyncUser = value;
                OnPropertyChanged(nameof(SyncUser));
            }
        }

        /// <summary>
        /// Memory slot
        /// </summary>
        public Common.MemorySlot MemorySlot
		{
			get
			{
				return fmemorySlot;
			}
			set
			{
				fmemorySlot = value;
				OnPropertyChanged(nameof(MemorySlot));
			}
		}

		/// <summary>
		/// Name
		/// </summary>
		public string Name
		{
			get
			{
				return fname;
			}
			set
			{
				fname = value;
				OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(Fullname));
			}
		}

		/// <summary>
		/// Parent group
		/// </summary>
		public UserGroup Parent
		{
			// Each read builds a new UserGroup and loads it from the database by ParentID, so two
			// reads return different objects and cost one lookup each.
			get
			{
				return this.parent();
            }
            // null sets ParentID to -1. Parent and ParentID describe the same value, so both are
            // notified.
            set
            {
				setParent(value);
				OnPropertyChanged(nameof(Parent));
                OnPropertyChanged(nameof(ParentID));
            }
        }

		/// <summary>
		/// Parent ID
		/// </summary>
		public int ParentID
		{
			get
			{
				return fpid;
			}
			set
			{
				fpid = value;
				OnPropertyChanged(nameof(ParentID));
                OnPropertyChanged(nameof(Parent));
            }
		}

		/// <summary>
		/// Route unit
		/// </summary>
		public Common.RouteUnit RouteUnit
		{
			get
			{
				return frouteUnit;
			}
			set
			{
				frouteUnit = value;
				OnPropertyChanged(nameof(RouteUnit));
			}
		}

		/// <summary>
		/// Speed unit
		/// </summary>
		public Common.SpeedUnit SpeedUnit
		{
			get
			{
				return fspeedUnit;
			}
			set
			{
				fspeedUnit = value;
				OnPropertyChanged(nameof(SpeedUnit));
			}
		}

        public Common.SpeedUnit SpeedUnitCross
        {
            get
            {
                return fspeedUnitCross;
            }
            set
            {
                fspeedUnitCross = value;
                OnPropertyChanged(nameof(SpeedUnitCross));
            }
        }

        public Common.SpeedUnit SpeedUnitTreadmill
        {
            get
            {
                return fspeedUnitTreadmill;
            }
            set
            {
                fspeedUnitTreadmill = value;
                OnPropertyChanged(nameof(SpeedUnitTreadmill));
            }
        }

        public Common.SpeedUnit SpeedUnitRower
        {
            get
            {
                return fspeedUnitRower;
            }
            set
            {
                fspeedUnitRower = value;
                OnPropertyChanged(nameof(SpeedUnitRower));
            }
        }

		/// <summary>
		/// Street
		/// </summary>
		public string Street
		{
			get
			{
				return fstreet;
			}
			set
			{
				fstreet = value;
				OnPropertyChanged(nameof(Street));
			}
		}

		/// <summary>
		/// Weight
		/// </summary>
		public double Weight
		{
			get
			{
				return fweight;
			}
			set
			{
				fweight = value;
				OnPropertyChanged(nameof(Weight));
                OnPropertyChanged(nameof(BMI));
            }
		}

		/// <summary>
		/// true if valid
		/// </summary>
		public bool Valid
		{
			// True only for a positive ID, that is, once the user has been stored and assigned
			// one. A cleared or deleted user has -1.
			get
			{
				return this.valid();
            }
        }

        /// <summary>
        /// LastUsedFolderName
        /// </summary>
        public string FolderName
        {
            get
            {
                return ffolderName;
            }
            set
            {
                ffolderName = value;
                OnPropertyChanged(nameof(FolderName));
            }
        }

        /// <summary>
        /// Power limit
        /// </summary>
        public int LimitPower
        {
            get
            {
                return flimitPower;
            }
            set
            {
                flimitPower = value;
                OnPropertyChanged(nameof(LimitPower));
                OnPropertyChanged(nameof(LimitPowerOn));
            }
        }
        /// <summary>
        /// A limit of 0 or less means no power limit. The LimitPower setter raises this property's
        /// notification.
        /// </summary>
        public bool LimitPowerOn
        {
            get
            {
                return (flimitPower > 0);
            }
        }

        /// <summary>
        /// Pulse limit
        /// </summary>
        public int LimitPulse
        {
            get
            {
                return flimitPulse;
            }
            set
            {
                flimitPulse = value;
                OnPropertyChanged(nameof(LimitPulse));
            }
        }

        /// <summary>
        /// Minimum power limit
        /// </summary>
        public int MinLimitPower
        {
            get
            {
                return fminLimitPower;
            }
            set
            {
                fminLimitPower = value;
                OnPropertyChanged(nameof(MinLimitPower));
            }
        }

        /// <summary>
        /// Leistungsfaktor Ergometer
        /// </summary>
        public int PowerFactor
        {
            get
            {
                return fpowerFactor;
            }
            set
            {
                fpowerFactor = value;
                OnPropertyChanged(nameof(PowerFactor));
            }
        }

        /// <summary>
        /// Speed limit
        /// </summary>
        public int LimitSpeed
        {
            get
            {
                return flimitSpeed;
            }
            set
            {
                flimitSpeed = value;
                OnPropertyChanged(nameof(LimitSpeed));
                OnPropertyChanged(nameof(LimitSpeedOn));
            }
        }
        /// <summary>
        /// A speed limit of 0 or less counts as off, and the LimitSpeed setter notifies this
        /// property.
        /// </summary>
        public bool LimitSpeedOn
        {
            get
            {
                return (flimitSpeed > 0);
            }
        }

        /// <summary>
        /// MaximumPulse
        /// </summary>
        public int MaxPulse
        {
            // The age-based estimate from getMaxPulse, which is -1 when the age lies outside 5 to
            // 100.
            get
            {
                return getMaxPulse();
            }
        }

        /// <summary>
        /// used Maximum pulse
        /// </summary>
        public int UsedMaxPulse
        {
            // A custom value above 0 wins, otherwise the age-based value is used. For example,
            // CustomMaxPulse 0 at age 40 gives 180, while CustomMaxPulse 175 gives 175 at any age.
            get
            {
                return (!HasCustomMaxPulse ? MaxPulse : CustomMaxPulse);
            }
        }

        /// <summary>
        /// has Custom Max Pulse
        /// </summary>
        public bool HasCustomMaxPulse
        {
            get
            {
                return (fCustomMaxPulse > 0);
            }
        }

        /// <summary>
        /// Custom Max Pulse
        /// </summary>
        public int CustomMaxPulse
        {
            get
            {
                return fCustomMaxPulse;
            }
            set
            {
                fCustomMaxPulse = value;
                OnPropertyChanged(nameof(CustomMaxPulse));
                OnPropertyChanged(nameof(HasCustomMaxPulse));
                OnPropertyChanged(nameof(UsedMaxPulse));
            }
        }

        /// <summary>
        /// Enable grade from the pitch of the cross in sim. mode
        /// </summary>
        public bool EnableGradeFromPitchCross
        {
            get
            {
                return fenableGradeFromPitchCross;
            }
            set
            {
                fenableGradeFromPitchCross = value;
                OnPropertyChanged(nameof(EnableGradeFromPitchCross));
            }
        }

        /// <summary>
        /// PortalNutzername
        /// </summary>
        public string PortalUsername
        {
            get
            {
                return portalUsername;
            }
            set
            {
                portalUsername = value;
                OnPropertyChanged(nameof(PortalUsername));
            }
        }

        /// <summary>
        /// PortalPasswort
        /// </summary>
        public string PortalPassword
        {
            get
            {
                return portalPassword;
            }
            set
            {
                portalPassword = value;
                OnPropertyChanged(nameof(PortalPassword));
            }
        }

        /// <summary>
        /// PortalPasswort 2
        /// </summary>
        public byte[] PortalPassword2
        {
            get
            {
                return portalPassword2;
            }
            set
            {
                // Unlike most setters here, this one raises no change notification.
                portalPassword2 =value;
            }
        }

        public Common.GearSet GearSet
        {
            get
            {
                return fgearSet;
            }
            set
            {
                fgearSet = value;
                OnPropertyChanged(nameof(GearSet));
                OnPropertyChanged(nameof(GearSetInt));
            }
        }
        /// <summary>
        /// Integer view of GearSet, and setting either property notifies both. Any integer is cast
        /// to Common.GearSet as it is.
        /// </summary>
        public int GearSetInt
        {
            get
            {
                return (int)fgearSet;
            }
            set
            {
                fgearSet = (Common.GearSet)value;
                OnPropertyChanged(nameof(GearSet));
                OnPropertyChanged(nameof(GearSetInt));
            }
        }

        public bool UseAutoGear
        {
            get
            {
                return fuseAutoGear;
            }
            set
            {
                fuseAutoGear = value;
                OnPropertyChanged(nameof(UseAutoGear));
            }
        }

        public int MaxPowerAutoGear
        {
            get
            {
                return fmaxPowerAutoGear;
            }
            set
            {
                fmaxPowerAutoGear = value;
                OnPropertyChanged(nameof(MaxPowerAutoGear));
            }
        }

        public int LimitPowerCross
        {
            get
            {
                return fLimitPowerCross;
            }
            set
            {
                fLimitPowerCross = value;
                OnPropertyChanged(nameof(LimitPowerCross));
                OnPropertyChanged(nameof(LimitPowerCrossOn));
            }
        }
        /// <summary>
        /// A cross power limit of 0 or less counts as off, and the LimitPowerCross setter notifies
        /// this property.
        /// </summary>
        public bool LimitPowerCrossOn
        {
            get
            {
                return (fLimitPowerCross > 0);
            }
        }

        public int PowerFactorCross
        {
            get
            {
                return fPowerFactorCross;
            }
            set
            {
                fPowerFactorCross = value;
                OnPropertyChanged(nameof(PowerFactorCross));
            }
        }

        public int MinLimitPowerCross
        {
            get
            {
                return fMinLimitPowerCross;
            }
            set
            {
                fMinLimitPowerCross = value;
                OnPropertyChanged(nameof(MinLimitPowerCross));
            }
        }

        public bool UseAutoGearCross
        {
            get
            {
                return fUseAutoGearCross;
            }
            set
            {
                fUseAutoGearCross = value;
                OnPropertyChanged(nameof(UseAutoGearCross));
            }
        }

        public int MaxAutoGearPowerCross
        {
            get
            {
                return fMaxAutoGearPowerCross;
            }
            set
            {
                fMaxAutoGearPowerCross = value;
                OnPropertyChanged(nameof(MaxAutoGearPowerCross));
            }
        }

        public int Age
        {
            get
            {
                return getAge();
            }
        }

        /// <summary>
        /// Weight divided by height in metres squared, clamped to 0..100, and 0 when either value
        /// is missing. For example, weight 80 and height 180 give 80 / (1.8 × 1.8) ≈ 24.7.
        /// </summary>
        public double BMI
        {
            get
            {
                double ret = 0;

                double w = fweight;
                double h = fheight;

                if ((w > 0) && (h > 0))
                {
                    h = h / 100;
                    ret = w / (h * h);
                    if (ret > 100)
                    {
                        ret = 100;
                    }
                    if (ret < 0)
                    {
                        ret = 0;
                    }
                }
                return ret;
            }
        }

        public int WeightInputReminder
        {
            get
            {
                return fWeightInputReminder;
            }
            set
            {
                fWeightInputReminder = value;
                OnPropertyChanged(nameof(WeightInputReminder));
            }
        }

        public string Fullname
        {
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// The trimmed first name, a single space only when there is a first name, then the trimmed
        /// name. With an empty first name the result is just the name, with no leading space.
        /// </summary>
        public override string ToString()
        {
            return ffirstname.Trim() + (ffirstname.Trim() != "" ? " " : "") + fname.Trim();
        }

        /// <summary>
        /// User weights
        /// </summary>
        public List<UserWeight> UserWeights
        {
            // Runs a new database query on every access; importData and toBinary each read it
            // once.
            get
            {
                return _db.getUserWeights(this.fid);
            }
        }

        public Common.SportTypeEnum SportType
        {
            get
            {
                return fSportType;
            }
            set
            {
                fSportType = value;
                OnPropertyChanged(nameof(SportType));
            }
        }

        public int IdlePulse
        {
            get
            {
                return fidlePulse;
            }
            set
            {
                fidlePulse = value;
                OnPropertyChanged(nameof(IdlePulse));
            }
        }

        public int IncreaseErgoPower
        {
            get
            {
                return this.fIncErgoPower;
            }
            set
            {
                this.fIncErgoPower = value;
                OnPropertyChanged(nameof(IncreaseErgoPower));
            }
        }

        public int IncreaseCrossPower
        {
            get
            {
                return this.fIncCrossPower;
            }
            set
            {
                this.fIncCrossPower = value;
                OnPropertyChanged(nameof(IncreaseCrossPower));
            }
        }

        public double IncreaseSpeed
        {
            get
            {
                return this.fIncSpeed;
            }
            set
            {
                this.fIncSpeed = value;
                OnPropertyChanged(nameof(IncreaseSpeed));
            }
        }

        public void addUserWeight(double w)
        {
            // The weight is stored directly through the database, and SyncVersion is then reset to
            // 0 on this object.
            _db.addUserWeight(this.fid, w);
            this.SyncVersion = 0;
        }

        public DateTime getLastUserWeight()
        {
            return _db.getLastWeight(this.fid);
        }

        /// <summary>
        /// Counts this user's trainings for courseID with a prepared statement while holding the
        /// database's connection mutex. The mutex is released in finally even when the query
        /// throws. Returns 0 when the database is closed, the statement cannot be prepared or no
        /// row comes back.
        /// </summary>
        public int getTrainingCount( UInt64 courseID)
        {
            int cnt = 0;
            if (_db.isOpen())
            {
                try
                {
                    _db.ConnectionMutex.WaitOne();
                    SQLPreparedCommand sqlcmd = _db.Connection.PrepareCommand("SELECT COUNT(*) FROM Training WHERE PID = ? AND CourseID = ?");
                    if (sqlcmd != null)
                    {
                        sqlcmd.Reset();
                        // Parameters are bound by zero-based position: 0 is the PID placeholder
                        // and 1 is CourseID.
                        sqlcmd.BindIntValue(0, fid);
                        sqlcmd.BindUInt64Value(1, courseID);

                        SQLDataSet set = sqlcmd.ExecuteWR();
                        if (set != null)
                        {
                            if (!set.Eof())
                            {
                                cnt = set.GetIntField(0);
                            }
                            set.Dispose();
                        }
                        sqlcmd.Dispose();
                    }
                }
                finally
                {
                    _db.ConnectionMutex.ReleaseMutex();
                }
            }
            return cnt;
        }

        /// <summary>
        /// Taken from the latest training that has IPN data and divided by 1000, so a stored 23500
        /// reads as 23.5. It is 0 when no such training exists.
        /// </summary>
        public double BFResult
        {
            get
            {
                double result = 0;
                Training t = _db.getLatestIPNTest(this.fid);
                if ((t != null) && (t.WithIPN))
                {
                    result = (double)t.IPN.BFResult;
                    result /= 1000f;
                }
                return result;
            }
        }

        /// <summary>
        /// Runs the same query as BFResult, so reading both costs two lookups.
        /// </summary>
        public bool HasIPN
        {
            get
            {
                bool hasIPN = false;
                Training t = _db.getLatestIPNTest(this.fid);
                if ((t != null) && (t.WithIPN))
                {
                    hasIPN = true;
                }
                return hasIPN;
            }
        }

        public string ExternalKey
        {
            get
            {
                return this.externalKey;
            }
            set
            {
                this.externalKey = value;
                OnPropertyChanged(nameof(ExternalKey));
            }
        }

        /// <summary>
        /// TrainingSettings
        /// </summary>
        public UserTrainingSettings TrainingSettings
        {
            get
            {
                return this.trainingSettings;
            }
            set
            {
                this.trainingSettings = value;
                OnPropertyChanged(nameof(TrainingSettings));
            }
        }

        public List<UserZone> Zones
        {
            get
            {
                return this.zones;
            }
        }

        public List<UserWeight> ImportedWeights
        {
            get
            {
                return this.weightData;
            }
        }

        public string HeartRateDevice
        {
            get
            {
                return this.heartRateDevice;
            }
            set
            {
                // No change notification is raised here, unlike the setter of
                // HeartRateDeviceAsSingleSource.
                this.heartRateDevice = value;
            }
        }

        /// <summary>
        /// null means not loaded yet. getUser and clear reset it to null, and update and create
        /// write it only when it is not null.
        /// </summary>
        private int? flastOpMode;
        /// <summary>
        /// The operation mode (the device layer's OperationMode as int) the user chose last. A
        /// column of its own: read on first use, written by update and create.
        /// </summary>
        public int LastOpMode
        {
            get
            {
                // An unsaved user (ID 0 or less) gets 0 without a query, matching the column
                // default. The value is cached, so reading it before create stores 0 here, and
                // create then writes that 0.
                if (flastOpMode == null)
                    flastOpMode = fid > 0 ? _db.getUserLastOpMode(fid) : 0;
                return flastOpMode.Value;
            }
            set
            {
                flastOpMode = value;
            }
        }

        public bool HeartRateDeviceAsSingleSource
        {
            get
            {
                return this.heartRateDeviceAsSingleSource;
            }
            set
            {
                this.heartRateDeviceAsSingleSource = value;
                OnPropertyChanged(nameof(HeartRateDeviceAsSingleSource));
            }
        }

        private int functionalThresholdPowerErgo;
        public int FunctionalThresholdPowerErgo
        {
            get
            {
                return this.functionalThresholdPowerErgo;
            }
            set
            {
                this.functionalThresholdPowerErgo = value;
            }
        }

        /// <summary>
        /// Threshold powers above 0 count as set, and the clear() default of 0 means none. Like the
        /// Cross and Rower values below, their setters raise no notification.
        /// </summary>
        public bool HasFunctionalThresholdPowerErgoValue
        {
            get
            {
                return (this.functionalThresholdPowerErgo > 0);
            }
        }

        private int functionalThresholdPowerCross;
        public int FunctionalThresholdPowerCross
        {
            get
            {
                return this.functionalThresholdPowerCross;
            }
            set
            {
                this.functionalThresholdPowerCross = value;
            }
        }

        public bool HasFunctionalThresholdPowerCrossValue
        {
            get
            {
                return (this.functionalThresholdPowerCross > 0);
            }
        }

        private int functionalThresholdPowerRower;
        public int FunctionalThresholdPowerRower
        {
            get
            {
                return this.functionalThresholdPowerRower;
            }
            set
            {
                this.functionalThresholdPowerRower = value;
            }
        }

        public bool HasFunctionalThresholdPowerRowerValue
        {
            get
            {
                return (this.functionalThresholdPowerRower > 0);
            }
        }

        public bool IsImportedUser
        {
            get
            {
                return this.isImportedUser;
            }
            set
            {
                this.isImportedUser = value;
            }
        }

        /// <summary>
        /// Raw image bytes, exported as Base64 in XML and as a blob in binary. toXml skips the
        /// element when this is null.
        /// </summary>
        private byte[] _imageData;
        public byte[] ImageData
        {
            get
            {
                return _imageData;
            }
            set
            {
                _imageData = value;
            }
        }

        /// <summary>
        /// copyFrom copies it and clear() resets it to 0, but neither export format carries it.
        /// </summary>
        private Int64 _ThemeID;
        public Int64 ThemeID
        {
            get
            {
                return _ThemeID;
            }
            set
            {
                _ThemeID = value;
                OnPropertyChanged(nameof(ThemeID));
            }
        }

        /// <summary>
        /// Creates a UserGroup on the same database and loads the group with ID fpid into it, which
        /// is -1 for a cleared user.
        /// </summary>
        private UserGroup parent()
        {
            UserGroup group = new UserGroup(_db);
            group.getUserGroup(fpid);
            return group;
        }

        private void setParent(UserGroup parent)
        {
            if (parent != null)
            {
                fpid = parent.ID;
            }
            else
            {
                fpid = -1;
            }
        }

        /// <summary>
        /// An ID of 0 counts as invalid, as does -1.
        /// </summary>
        private bool valid()
        {
            if (fid <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Computes 220 minus the age and returns -1 for ages outside 5 to 100. For example, age 30
        /// gives 190, while age 4 or 101 gives -1. A -1 from a failed age calculation also falls
        /// outside the range.
        /// </summary>
        private int getMaxPulse()
        {
            int mp = 220;
            int age = getAge();
            if ((age > 100) || (age < 5))
            {
                mp = -1;
            }
            else
            {
                mp -= age;
            }
            return mp;
        }

        /// <summary>
        /// Whole years between the birthday and now: the difference in years, less one if this
        /// year's birthday is still ahead. For example, a 30-year difference with the birthday next
        /// month gives 29.
        /// </summary>
        private int getAge()
        {
            int age = -1;
            try
            {
                age = System.DateTime.Now.Year - fbirthday.Year;
                // For a 29 February birthday in a non-leap year this constructor throws. The catch
                // then returns the plain year difference, because age was assigned before the
                // throw.
                DateTime n = new DateTime(System.DateTime.Now.Year, fbirthday.Month, fbirthday.Day);
                if ((System.DateTime.Now - n).TotalDays < 0)
                {
                    age--;
                }
            }
            catch (Exception)
            {
            }
            return age;
        }

        /// <summary>
        /// Describes the user table column by column with a name, an SQL type and a default, and
        /// only ID passes true as the fourth argument. Defaults such as 60 for IdlePulse and -1 for
        /// the three increments match the values clear() assigns.
        /// </summary>
        static User()
        {
            List<DBTableColumn> columns = new List<DBTableColumn>();
            columns.Add(new DBTableColumn("ID", "INTEGER", "NULL", true, true));
            columns.Add(new DBTableColumn("PID", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("Name", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("FirstName", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("City", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("Street", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("Birthday", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("CustomName1", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("CustomValue1", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("CustomName2", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("CustomValue2", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("CustomName3", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("CustomValue3", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("CustomName4", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("CustomValue4", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("EnergyUnit", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("ExportDir", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("Gender", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("Height", "REAL", "NULL", false, true));
            columns.Add(new DBTableColumn("MemorySlot", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("Password", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("RouteUnit", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("Weight", "REAL", "NULL", false, true));
            columns.Add(new DBTableColumn("FontName", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("FontSize", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("FontStyle", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("LimitPower", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("LimitPulse", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("realisticCalculation", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("PowerFactor", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("LimitSpeed", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("FolderName", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("MinLimitPower", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("EnableGradeFromPitchCross", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("PortalUsername", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("PortalPassword", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("ShowGoneDistance", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("GearSet", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("UseAutoGear", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("MaxAutoGearPower", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("StatusBarInTraining", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("LimitPowerCross", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("realisticCalculationCross", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("PowerFactorCross", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("MinLimitPowerCross", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("UseAutoGearCross", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("MaxAutoGearPowerCross", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("MaxPulse", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("SpeedUnit", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("WeightInputReminder", "INTEGER", "NULL", false, true));
            columns.Add(new DBTableColumn("SportType", "INTEGER", "0", false, true));
            columns.Add(new DBTableColumn("IdlePulse", "INTEGER", "60", false, true));
            columns.Add(new DBTableColumn("TalvaTixUsername", "TEXT", "''", false, true));
            columns.Add(new DBTableColumn("TalvaTixPassword", "TEXT", "''", false, true));
            columns.Add(new DBTableColumn("ExternalKey", "TEXT", "''", false, true));
            columns.Add(new DBTableColumn("AliasName", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("GUID", "TEXT", "NULL", false, true));
            columns.Add(new DBTableColumn("SyncVersion", "INTEGER", "0", false, true));
            columns.Add(new DBTableColumn("LastSyncVersion", "INTEGER", "0", false, true));
            columns.Add(new DBTableColumn("SyncUser", "INTEGER", "0", false, true));
            columns.Add(new DBTableColumn("HeartRateDevice", "TEXT", "''", false, true));
            columns.Add(new DBTableColumn("IsImportedUser", "INTEGER", "0", false, true));
            columns.Add(new DBTableColumn("FunctionalThresholdPowerErgo", "INTEGER", "0", false, true));
            columns.Add(new DBTableColumn("FunctionalThresholdPowerCross", "INTEGER", "0", false, true));
            columns.Add(new DBTableColumn("FunctionalThresholdPowerRower", "INTEGER", "0", false, true));
            columns.Add(new DBTableColumn("SpeedUnitCross", "INTEGER", "0", false, true));
            columns.Add(new DBTableColumn("SpeedUnitTreadmill", "INTEGER", "0", false, true));
            columns.Add(new DBTableColumn("SpeedUnitRower", "INTEGER", "0", false, true));
            columns.Add(new DBTableColumn("PortalPassword2", "BLOB", "NULL", false, true));
            columns.Add(new DBTableColumn("ImageData", "BLOB", "NULL", false, true));
            columns.Add(new DBTableColumn("IncErgoPower", "INTEGER", "-1", false, true));
            columns.Add(new DBTableColumn("IncCrossPower", "INTEGER", "-1", false, true));
            columns.Add(new DBTableColumn("IncSpeed", "REAL", "-1", false, true));
            columns.Add(new DBTableColumn("HeartRateDeviceAsSingleSource", "INTEGER", "0", false, true));
            columns.Add(new DBTableColumn("ThemeID", "INTEGER", "0", false, true));
            // The LastOpMode property reads this column through getUserLastOpMode, and update and
            // create write it through setUserLastOpMode. Its default of 0 matches the value the
            // property returns for an unsaved user.
            columns.Add(new DBTableColumn("LastOpMode", "INTEGER", "0", false, true));

            // Columns is assigned only after every entry is added, so it is never seen half
            // filled.
            User.Columns = columns;
        }
    }
}
