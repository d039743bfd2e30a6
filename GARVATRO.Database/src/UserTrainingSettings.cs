/*
 * Holds one user's training settings (pulse, duration, distance, energy, RPM, power and speed
 * targets, plus start values) and moves them between three forms: a table row described by
 * Columns, a flat list of XML elements, and a binary message. toXml and fromXML pair fields by
 * element name, so their orders need not match. toBinary and fromBinary pair fields by position,
 * so both must keep one sequence, and later fields are appended behind version checks. ID and PID
 * travel in neither the XML nor the binary form.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using PELLERIX.BinaryPCL;
using System.Globalization;

namespace GARVATRO.Database
{
    public class UserTrainingSettings
	{
		internal const string TableName = "UserTrainingSettings";
		/// <summary>
		/// The last three columns carry a string where the others pass DBConstraint.NULL; the "25"
		/// for MinimumPower equals the value the constructor gives _minimumPower.
		/// </summary>
		internal static List<DBTableColumn> Columns;

		/// <summary>
		/// Starts at -1 from the constructor; Valid needs a value above zero.
		/// </summary>
		private int _id;
		private int _pid;

		private bool _maxPulseOn;
		private int _maxPulseValue;
		private bool _targetDurationOn;
		private Int32 _targetDuration;
		private bool _targetDistanceOn;
		/// <summary>
		/// Kept as a double here but sent as a float in the binary form, as are StartSpeed,
		/// MaxSpeed and MaxPitch.
		/// </summary>
		private double _targetDistance;
		private bool _targetEnergyOn;
		private Int32 _targetEnergy; 
		private Int32 _targetPulseValue;
		private bool _showTargetPulseArea;
		private Int32 _maxTargetPulse;
		private Int32 _minTargetPulse;
		private bool _showTargetRPMArea;
		private Int32 _maxTargetRPM;
		private Int32 _minTargetRPM;
		private Int32 _coolDownTarget;
		private bool _playMaxPulseSound;
		/// <summary>
		/// The only text setting; it stays null until a setter, fromXML or fromBinary assigns it.
		/// </summary>
		private string _maxPulseSoundFile;
		private Int32 _startPower;
        private Int32 _minimumPower;
		private double _startSpeed;
		private Int32 _startBrakeLevel;
		private double _maxSpeed;
		private double _maxPitch;
		private bool _showPulseZones;
		private bool _recoveryAfterTraining;
		private bool _startWithLastValue;
		
		static UserTrainingSettings()
		{
			Columns = new List<DBTableColumn>() { 
				new DBTableColumn("ID", DBColumnType.INTEGER, DBConstraint.NULL, true, true),
				new DBTableColumn("PID", DBColumnType.INTEGER, DBConstraint.NULL, false, true),

				new DBTableColumn("MaxPulseOn", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("MaxPulseValue", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("TargetDurationOn", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("TargetDuration", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("TargetDistanceOn", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("TargetDistance", DBColumnType.REAL, DBConstraint.NULL, false, true),
				new DBTableColumn("TargetEnergyOn", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("TargetEnergy", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("TargetPulseValue", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("ShowTargetPulseArea", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("MaxTargetPulse", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("MinTargetPulse", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("ShowTargetRPMArea", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("MaxTargetRPM", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("MinTargetRPM", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("CoolDownTarget", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("PlayMaxPulseSound", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("MaxPulseSoundFile", DBColumnType.TEXT, DBConstraint.NULL, false, true),
				new DBTableColumn("StartPower", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("StartSpeed", DBColumnType.REAL, DBConstraint.NULL, false, true),
				new DBTableColumn("MaxSpeed", DBColumnType.REAL, DBConstraint.NULL, false, true),
				new DBTableColumn("MaxPitch", DBColumnType.REAL, DBConstraint.NULL, false, true),
				new DBTableColumn("ShowPulseZones", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("RecoveryAfterTraining", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				
                new DBTableColumn("StartBrakeLevel", DBColumnType.INTEGER, "1", false, true),
                new DBTableColumn("MinimumPower", DBColumnType.INTEGER, "25", false, true),
                new DBTableColumn("StartWithLastValue", DBColumnType.INTEGER, "0", false, true),
			};
		}

		#region Constructor
		/// <summary>
		/// Apart from the id and the minimum power, every field keeps its type default: false, 0,
		/// 0.0 or null.
		/// </summary>
		public UserTrainingSettings()
		{
			_id = -1;
            _minimumPower = 25;
		}
		#endregion Constructor

		#region XML Support
		public void toXml(XmlWriter writer)
		{
			// Fixes a point as the decimal separator for the double values, so a TargetDistance of
			// 2.5 is written as "2.5" whatever the current culture. That is the form
			// ReadElementContentAsDouble expects in fromXML. Integers and booleans use plain
			// ToString, and booleans come out as "True" or "False" for Common.StringToBool to read
			// back.
			NumberFormatInfo numInfo = new NumberFormatInfo();
			numInfo.NumberDecimalSeparator = ".";

			writer.WriteElementString("MaxPulseOn", _maxPulseOn.ToString());
			writer.WriteElementString("MaxPulseValue", _maxPulseValue.ToString());
			writer.WriteElementString("TargetDurationOn", _targetDurationOn.ToString());
			writer.WriteElementString("TargetDuration", _targetDuration.ToString());
			writer.WriteElementString("TargetDistanceOn", _targetDistanceOn.ToString());
			writer.WriteElementString("TargetDistance", _targetDistance.ToString(numInfo));
			writer.WriteElementString("TargetEnergyOn", _targetEnergyOn.ToString());
			writer.WriteElementString("TargetEnergy", _targetEnergy.ToString());
			writer.WriteElementString("TargetPulseValue", _targetPulseValue.ToString());
			writer.WriteElementString("ShowTargetPulseArea", _showTargetPulseArea.ToString());
			writer.WriteElementString("MaxTargetPulse", _maxTargetPulse.ToString());
			writer.WriteElementString("MinTargetPulse", _minTargetPulse.ToString());
			writer.WriteElementString("ShowTargetRPMArea", _showTargetRPMArea.ToString());
			writer.WriteElementString("MaxTargetRPM", _maxTargetRPM.ToString());
			writer.WriteElementString("MinTargetRPM", _minTargetRPM.ToString());
			writer.WriteElementString("CoolDownTarget", _coolDownTarget.ToString());
			writer.WriteElementString("PlayMaxPulseSound", _playMaxPulseSound.ToString());
			// Written as the string itself, with no ToString conversion.
			writer.WriteElementString("MaxPulseSoundFile", _maxPulseSoundFile);
			writer.WriteElementString("StartPower", _startPower.ToString());
            writer.WriteElementString("MinimumPower", _minimumPower.ToString());
			writer.WriteElementString("StartSpeed", _startSpeed.ToString(numInfo));
			writer.WriteElementString("StartBrakeLevel", _startBrakeLevel.ToString());
			writer.WriteElementString("MaxSpeed", _maxSpeed.ToString(numInfo));
			writer.WriteElementString("MaxPitch", _maxPitch.ToString(numInfo));
			writer.WriteElementString("ShowPulseZones", _showPulseZones.ToString());
			writer.WriteElementString("RecoveryAfterTraining", _recoveryAfterTraining.ToString());
			writer.WriteElementString("StartWithLastValue", _startWithLastValue.ToString());
		}

		/// <summary>
		/// Reads elements until the reader reaches EOF and assigns each known one by name, so
		/// elements may come in any order and a missing one leaves its field unchanged. Each
		/// ReadElementContentAs call consumes the whole element including its end tag, which is why
		/// those cases do not call Read. Unknown elements and non-element nodes advance one node at
		/// a time, so the children of an unknown element are still visited and matched by name. The
		/// reader is disposed at the end.
		/// </summary>
		public void fromXML(XmlReader reader)
		{
			while (false == reader.EOF)
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.Name)
					{
						case "MaxPulseOn":
							this._maxPulseOn = Common.StringToBool(reader.ReadElementContentAsString());
							break;

						case "TargetDurationOn":
							this._targetDurationOn = Common.StringToBool(reader.ReadElementContentAsString());
							break;

						case "TargetDistanceOn":
							this._targetDistanceOn = Common.StringToBool(reader.ReadElementContentAsString());
							break;

						case "TargetEnergyOn":
							this._targetEnergyOn = Common.StringToBool(reader.ReadElementContentAsString());
							break;

						case "ShowTargetPulseArea":
							this._showTargetPulseArea = Common.StringToBool(reader.ReadElementContentAsString());
							break;

						case "ShowTargetRPMArea":
							this._showTargetRPMArea = Common.StringToBool(reader.ReadElementContentAsString());
							break;

						case "PlayMaxPulseSound":
							this._playMaxPulseSound = Common.StringToBool(reader.ReadElementContentAsString());
							break;

						case "ShowPulseZones":
							this._showPulseZones = Common.StringToBool(reader.ReadElementContentAsString());
							break;

						case "MaxPulseValue":
							// Content that is not a valid integer throws here, and fields read
							// before this element keep their new values.
							this._maxPulseValue = reader.ReadElementContentAsInt();
							break;

						case "TargetDuration":
							this._targetDuration = reader.ReadElementContentAsInt();
							break;

						case "TargetEnergy":
							this._targetEnergy = reader.ReadElementContentAsInt();
							break;

						case "TargetPulseValue":
							this._targetPulseValue = reader.ReadElementContentAsInt();
							break;

						case "MaxTargetPulse":
							this._maxTargetPulse = reader.ReadElementContentAsInt();
							break;

						case "MinTargetPulse":
							this._minTargetPulse = reader.ReadElementContentAsInt();
							break;

						case "MaxTargetRPM":
							this._maxTargetRPM = reader.ReadElementContentAsInt();
							break;

						case "MinTargetRPM":
							this._minTargetRPM = reader.ReadElementContentAsInt();
							break;

						case "CoolDownTarget":
							this._coolDownTarget = reader.ReadElementContentAsInt();
							break;

						case "StartPower":
							this._startPower = reader.ReadElementContentAsInt();
							break;

                        case "MinimumPower":
                            this._minimumPower = reader.ReadElementContentAsInt();
                            break;

						case "StartBrakeLevel":
							this._startBrakeLevel = reader.ReadElementContentAsInt();
							break;

						case "TargetDistance":
							// Parsed in the invariant XML number form, which matches the point
							// separator toXml writes.
							this._targetDistance = reader.ReadElementContentAsDouble();
							break;

						case "StartSpeed":
							this._startSpeed = reader.ReadElementContentAsDouble();
							break;

						case "MaxSpeed":
							this._maxSpeed = reader.ReadElementContentAsDouble();
							break;

						case "MaxPitch":
							this._maxPitch = reader.ReadElementContentAsDouble();
							break;

						case "MaxPulseSoundFile":
							this._maxPulseSoundFile = reader.ReadElementContentAsString();
							break;

						case "RecoveryAfterTraining":
							this._recoveryAfterTraining = Common.StringToBool(reader.ReadElementContentAsString());
							break;

						case "StartWithLastValue":
							this._startWithLastValue = Common.StringToBool(reader.ReadElementContentAsString());
							break;

						default:
							reader.Read();
							break;
					}
				}
				else
				{
					reader.Read();
				}
			}
			reader.Dispose();
		}
		#endregion

		#region Binary Support
		public BinMsgIOV2 toBinary()
		{
			// After the message type and version, the fields follow in one fixed order; fromBinary
			// must read exactly this sequence, or every value after a mismatch is taken from the
			// wrong bytes.
			BinMsgIOV2 msg = new BinMsgIOV2();
			msg.initWriter();
			msg.writeMessageType((short)Common.BinaryMessageType.UserTrainingSettings);
			msg.writeShortValue((short)Common.BinaryExportVersion);
            // No version test required because only the current version (>=10000) can be sent to the engine.
			msg.writeBoolValue(_maxPulseOn);
			msg.writeIntValue(_maxPulseValue);
			msg.writeBoolValue(_targetDurationOn);
			msg.writeIntValue(_targetDuration);
			msg.writeBoolValue(_targetDistanceOn);
			// Narrowing to float keeps about seven significant digits, so a distance of 0.1 comes
			// back from fromBinary as 0.100000001490116 once widened to double.
			msg.writeFloatValue((float)_targetDistance);
			msg.writeBoolValue(_targetEnergyOn);
			msg.writeIntValue(_targetEnergy);
			msg.writeIntValue(_targetPulseValue);
			msg.writeBoolValue(_showTargetPulseArea);
			msg.writeIntValue(_maxTargetPulse);
			msg.writeIntValue(_minTargetPulse);
			msg.writeBoolValue(_showTargetRPMArea);
			msg.writeIntValue(_maxTargetRPM);
			msg.writeIntValue(_minTargetRPM);
			msg.writeIntValue(_coolDownTarget);
			msg.writeBoolValue(_playMaxPulseSound);
			msg.writeStringValue(_maxPulseSoundFile);
			msg.writeIntValue(_startPower);
			msg.writeFloatValue((float)_startSpeed);
			msg.writeFloatValue((float)_maxSpeed);
			msg.writeFloatValue((float)_maxPitch);
			msg.writeBoolValue(_showPulseZones);
			msg.writeBoolValue(_recoveryAfterTraining);
            // These three come last, in the order the version checks in fromBinary expect: brake
            // level from version 10002 on, then minimum power and the last-value flag from 10004
            // on.
            msg.writeIntValue(_startBrakeLevel);
            msg.writeIntValue(_minimumPower);
            msg.writeBoolValue(_startWithLastValue);
			return msg;
		}

        /// <summary>
        /// Returns false without touching any field when the message type is not
        /// UserTrainingSettings or the version is below 10000. Otherwise it reads the base fields
        /// in toBinary's order plus only the later fields that the version includes, and fields the
        /// message lacks keep their current values. For example, version 10003 reads
        /// StartBrakeLevel but leaves MinimumPower as it was, which is 25 on a fresh object.
        /// </summary>
        public bool fromBinary(BinMsgIOV2 msg)
		{
			msg.reset();
            if (msg.getMessageType() == (short)Common.BinaryMessageType.UserTrainingSettings)
			{
				bool valid = true;

				int version = msg.getShortValue();
                if (version >= 10000)
				{
					_maxPulseOn = msg.getBoolValue();
					_maxPulseValue = msg.getIntValue();
					_targetDurationOn = msg.getBoolValue();
					_targetDuration = msg.getIntValue();
					_targetDistanceOn = msg.getBoolValue();
					// The float read is widened to double, so from here on the value carries float
					// precision.
					_targetDistance = msg.getFloatValue();
					_targetEnergyOn = msg.getBoolValue();
					_targetEnergy = msg.getIntValue();
					_targetPulseValue = msg.getIntValue();
					_showTargetPulseArea = msg.getBoolValue();
					_maxTargetPulse = msg.getIntValue();
					_minTargetPulse = msg.getIntValue();
					_showTargetRPMArea = msg.getBoolValue();
					_maxTargetRPM = msg.getIntValue();
					_minTargetRPM = msg.getIntValue();
					_coolDownTarget = msg.getIntValue();
					_playMaxPulseSound = msg.getBoolValue();
					_maxPulseSoundFile = msg.getStringValue();
					_startPower = msg.getIntValue();
					_startSpeed = msg.getFloatValue();
					_maxSpeed = msg.getFloatValue();
					_maxPitch = msg.getFloatValue();
					_showPulseZones = msg.getBoolValue();
                    _recoveryAfterTraining = msg.getBoolValue();

                    //though initially bversion was made to change only for significant additions,
                    //this field was added later and without a compatibility version
                    if (version >= 10002)
                        _startBrakeLevel = msg.getIntValue();

                    // Read as a pair, in the same order toBinary writes them.
                    if (version >= 10004)
                    {
                        _minimumPower = msg.getIntValue();
                        _startWithLastValue = msg.getBoolValue();
                    }
                    
				}
				else
				{
					valid = false;
				}
				return valid;
			}
			return false;
		}
		#endregion Binary Support


		#region Properties
		/// <summary>
		/// Only code inside this assembly can set ID and PID; neither fromXML nor fromBinary
		/// changes them.
		/// </summary>
		public Int32 ID
		{
			get { return _id; }
			internal set { this._id = value; }
		}
		public Int32 PID
		{
			get { return _pid; }
			internal set { this._pid = value; }
		}

		public bool MaxPulseOn
		{
			get { return _maxPulseOn; }
			set { this._maxPulseOn = value; }
		}
		public Int32 MaxPulseValue
		{
			get { return _maxPulseValue; }
			set { this._maxPulseValue = value; }
		}
		public bool TargetDurationOn
		{
			get { return _targetDurationOn; }
			set { this._targetDurationOn = value; }
		}
		public Int32 TargetDuration
		{
			get { return _targetDuration; }
			set { this._targetDuration = value; }
		}
		public bool TargetDistanceOn
		{
			get { return _targetDistanceOn; }
			set { this._targetDistanceOn = value; }
		}
		public double TargetDistance
		{
			get { return _targetDistance; }
			set { this._targetDistance = value; }
		}
		public bool TargetEnergyOn
		{
			get { return _targetEnergyOn; }
			set { this._targetEnergyOn = value; }
		}
		public Int32 TargetEnergy
		{
			get { return _targetEnergy; }
			set { this._targetEnergy = value; }
		}
		public Int32 TargetPulseValue
		{
			get { return _targetPulseValue; }
			set { this._targetPulseValue = value; }
		}
		public bool ShowTargetPulseArea
		{
			get { return _showTargetPulseArea; }
			set { this._showTargetPulseArea = value; }
		}
		public Int32 MaxTargetPulse
		{
			get { return _maxTargetPulse; }
			set { this._maxTargetPulse = value; }
		}
		public Int32 MinTargetPulse
		{
			get { return _minTargetPulse; }
			set { this._minTargetPulse = value; }
		}
		public bool ShowTargetRPMArea
		{
			get { return _showTargetRPMArea; }
			set { this._showTargetRPMArea = value; }
		}
		public Int32 MaxTargetRPM
		{
			get { return _maxTargetRPM; }
			set { this._maxTargetRPM = value; }
		}
		public Int32 MinTargetRPM
		{
			get { return _minTargetRPM; }
			set { this._minTargetRPM = value; }
		}
		public Int32 CoolDownTarget
		{
			get { return _coolDownTarget; }
			set { this._coolDownTarget = value; }
		}
		public bool PlayMaxPulseSound
		{
			get { return _playMaxPulseSound; }
			set { this._playMaxPulseSound = value; }
		}
		public string MaxPulseSoundFile
		{
			get { return _maxPulseSoundFile; }
			set { this._maxPulseSoundFile = value; }
		}
		public Int32 StartPower
		{
			get { return _startPower; }
			set { this._startPower = value; }
		}
		public double StartSpeed
		{
			get { return _startSpeed; }
			set { this._startSpeed = value; }
		}
		public Int32 StartBrakeLevel
		{
			get { return _startBrakeLevel; }
			set { this._startBrakeLevel = value; }
		}
        public bool StartWithLastValue
        {
            get { return _startWithLastValue; }
            set { this._startWithLastValue = value; }
        }
        public Int32 MinimumPower
        {
            get { return _minimumPower; }
            set { this._minimumPower = value; }
        }

		public double MaxSpeed
		{
			get { return _maxSpeed; }
			set { this._maxSpeed = value; }
		}
		public double MaxPitch
		{
			get { return _maxPitch; }
			set { this._maxPitch = value; }
		}
		public bool ShowPulseZones
		{
			get {return _showPulseZones; }
			set { this._showPulseZones = value; }
		}
		public bool RecoveryAfterTraining
		{
			get { return _recoveryAfterTraining; }
			set { this._recoveryAfterTraining = value; }
		}



		/// <summary>
		/// True only for a positive id, so both the constructor's -1 and 0 count as unsaved.
		/// </summary>
		public bool Valid
		{
			get
			{
				return 0 < _id;
			}
		}
		#endregion Properties
	
	
	}
}
