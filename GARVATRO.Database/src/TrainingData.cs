using System;
using System.Collections.Generic;
using PELLERIX.DAL;
using WMGeo;
using System.Globalization;
using System.Xml;
using GARVATRO;
using PELLERIX.BinaryPCL;

namespace GARVATRO.Database
{
	public class TrainingData : QueueObject
	{
		internal const string TableName = "TrainingData";

        internal static List<DBTableColumn> Columns;

		private Int64 fid;
		private int fpid;
		private int fpointInTime;
		private double fdistance;
		private double fspeed;
		private double fpower;
        private Int32 ftargetpower;
        private Int32 fbrakeLevel;
		private double fenergy;
		private double fgrade;
		private double frpm;
		private double fpulse;
		private int fgear;
		private double fpulsePercent;
		private int fstrokes;
		private double favpower;
		private double fmaxpower;
		private int fstrokesperminute;
		private Point2D fposition;
        private Point2D fpositionGeo;
        private double fheight;
		private int fAutoPower;
        private int frangeType;

        private double fpulseAreaMax;
        private double fpulseAreaMin;
        private double fmaxPulse;
        private double frpmAreaMin;
        private double frpmAreaMax;
        private bool fwithPulseArea;
        private bool fwithMaxPulse;
        private bool fwithRPMArea;
        private bool finShadow;

		static TrainingData()
		{
			List<DBTableColumn> columns = new List<DBTableColumn>();
			columns.Add(new DBTableColumn("ID", "INTEGER", "NULL", true, true));
			columns.Add(new DBTableColumn("PID", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("PointInTime", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("Distance", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("Speed", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("Power", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("Energy", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("Grade", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("RPM", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("Pulse", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("Gear", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("PulsePercent", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("Strokes", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("AvPower", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("MaxPower", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("StrokesPerMinute", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("CoordX", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("CoordY", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("GeoCoordX", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("GeoCoordY", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("Height", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("WithPulseArea", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("PulseAreaMin", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("PulseAreaMax", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("WithMaxPulse", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("MaxPulse", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("WithRPMArea", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("RPMAreaMin", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("RPMAreaMax", "REAL", "NULL", false, true));
			columns.Add(new DBTableColumn("AutoPower", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("RangeType", "INTEGER", "NULL", false, true));
			columns.Add(new DBTableColumn("InShadow", "INTEGER", "0", false, true));
			columns.Add(new DBTableColumn("BrakeLevel", "INTEGER", "0", false, true));
			columns.Add(new DBTableColumn("TargetPower", "INTEGER", "0", false, true));
			Columns = columns;
		}

		private void copyFrom(TrainingData d)
		{
			fpid = d.fpid;
			fgrade = d.fgrade;
			fpointInTime = d.fpointInTime;
			fpower = d.fpower;
            ftargetpower = d.ftargetpower;
            fbrakeLevel = d.fbrakeLevel;
			fspeed = d.fspeed;
			fpulse = d.fpulse;
			frpm = d.frpm;
			fdistance = d.fdistance;
			fenergy = d.fenergy;
			fgear = d.fgear;
			fpulsePercent = d.fpulsePercent;
			fstrokes = d.fstrokes;
			favpower = d.favpower;
			fmaxpower = d.fmaxpower;
			fstrokesperminute = d.fstrokesperminute;
			fposition = d.fposition;
            fpositionGeo = d.fpositionGeo;
            fheight = d.fheight;
			fAutoPower = d.fAutoPower;

            fpulseAreaMax = d.fpulseAreaMax;
            fpulseAreaMin = d.fpulseAreaMin;
            fmaxPulse = d.fmaxPulse;
            frpmAreaMin = d.frpmAreaMin;
            frpmAreaMax = d.frpmAreaMax;
            fwithMaxPulse = d.fwithMaxPulse;
            fwithPulseArea = d.fwithPulseArea;
            fwithRPMArea = d.fwithRPMArea;
            frangeType = d.frangeType;

			finShadow = d.finShadow;
		}

		public TrainingData()
			: base()
		{
			fpid = -1;
			fgrade = 0;
			fpointInTime = 0;
			fpower = 0;
            ftargetpower = 0;
            fbrakeLevel = 0;
			fspeed = 0;
			fpulse = 0;
			frpm = 0;
			fdistance = 0;
			fenergy = 0;
			fgear = 0;
			fpulsePercent = 0;
			fstrokes = 0;
			favpower = 0;
			fmaxpower = 0;
			fstrokesperminute = 0;
			fposition = new Point2D(0, 0);
            fpositionGeo = new Point2D(0, 0);
            fheight = 0;
			fAutoPower = 0;
            fpulseAreaMax = 0;
            fpulseAreaMin = 0;
            fmaxPulse = 0;
            frpmAreaMin = 0;
            frpmAreaMax = 0;
            fwithMaxPulse = false;
            fwithPulseArea = false;
            fwithRPMArea = false;
            frangeType = 0;

            finShadow = false;
		}
		
		public TrainingData(DB database) : base(database)
		{
			fpid = -1;
			fgrade = 0;
			fpointInTime = 0;
			fpower = 0;
            ftargetpower = 0;
            fbrakeLevel = 0;
			fspeed = 0;
			fpulse = 0;
			frpm = 0;
			fdistance = 0;
			fenergy = 0;
			fgear = 0;
			fpulsePercent = 0;
			fstrokes = 0;
			favpower = 0;
			fmaxpower = 0;
			fstrokesperminute = 0;
			fposition = new Point2D(0, 0);
            fpositionGeo = new Point2D(0, 0);
            fheight = 0;
			fAutoPower = 0;
            fpulseAreaMax = 0;
            fpulseAreaMin = 0;
            fmaxPulse = 0;
            frpmAreaMin = 0;
            frpmAreaMax = 0;
            fwithMaxPulse = false;
            fwithPulseArea = false;
            fwithRPMArea = false;
            frangeType = 0;

            finShadow = false;
		}

        public TrainingData(TrainingData d) : base (d._db)
		{
			_db = d._db;
			copyFrom(d);
		}

        public TrainingData(TrainingData d, DB database) : base(database)
		{
			_db = database;
			copyFrom(d);
		}

		#region  overrides, do not edit member function directly

		// these methods should not just be called directly but only via synchronize of the queuehandler to avoid threading problems
		public override void update()
		{
			try
			{
				_db.ConnectionMutex.WaitOne();
				string sql = "UPDATE TrainingData " +
					"SET PointInTime = ?, Distance = ?, Speed = ?, Power = ?, Energy = ?, Grade = ?, " +
					"RPM = ?, Pulse = ?, Gear = ?, PulsePercent = ?, Strokes = ?, AvPower = ?, MaxPower = ?, StrokesPerMinute = ?, " +
					"CoordX = ?, CoordY = ?, GeoCoordX = ?, GeoCoordY = ?, Height = ?, WithPulseArea = ?, PulseAreaMin = ?, PulseAreaMax = ?, " +
					"WithMaxPulse = ?, MaxPulse = ?, WithRPMArea = ?, RPMAreaMin = ?, RPMAreaMax = ?, AutoPower = ?, RangeType = ?, InShadow = ?, " +
					"BrakeLevel = ?, TargetPower = ? " +
					"WHERE ID = ?";

				SQLPreparedCommand cmd = _db.Connection.PrepareCommand(sql);
				if (cmd != null)
				{
					cmd.Reset();
					cmd.BindIntValue(0, fpointInTime);
					cmd.BindDoubleValue(1, fdistance);
					cmd.BindDoubleValue(2, fspeed);
					cmd.BindDoubleValue(3, fpower);
					cmd.BindDoubleValue(4, fenergy);
					cmd.BindDoubleValue(5, fgrade);
					cmd.BindDoubleValue(6, frpm);
					cmd.BindDoubleValue(7, fpulse);
					cmd.BindIntValue(8, fgear);
					cmd.BindDoubleValue(9, fpulsePercent);
					cmd.BindIntValue(10, fstrokes);
					cmd.BindDoubleValue(11, favpower);
					cmd.BindDoubleValue(12, fmaxpower);
					cmd.BindIntValue(13, fstrokesperminute);
					cmd.BindDoubleValue(14, fposition.X);
					cmd.BindDoubleValue(15, fposition.Y);
					cmd.BindDoubleValue(16, fpositionGeo.X);
					cmd.BindDoubleValue(17, fpositionGeo.Y);
					cmd.BindDoubleValue(18, fheight);
					cmd.BindIntValue(19, fwithPulseArea ? 1 : 0);
					cmd.BindDoubleValue(20, fpulseAreaMin);
					cmd.BindDoubleValue(21, fpulseAreaMax);
					cmd.BindIntValue(22, fwithMaxPulse ? 1 : 0);
					cmd.BindDoubleValue(23, fmaxPulse);
					cmd.BindIntValue(24, fwithRPMArea ? 1 : 0);
					cmd.BindDoubleValue(25, frpmAreaMin);
					cmd.BindDoubleValue(26, frpmAreaMax);
					cmd.BindIntValue(27, fAutoPower);
					cmd.BindIntValue(28, frangeType);
					cmd.BindIntValue(29, finShadow ? 1 : 0);
                    cmd.BindIntValue(30, fbrakeLevel);
                    cmd.BindIntValue(31, ftargetpower);
					cmd.BindInt64Value(32, fid);
					cmd.Execute();
					cmd.Dispose();
				}
			}
			finally
			{
				_db.ConnectionMutex.ReleaseMutex();
			}
		}

		public override void deleteObject()
		{
			try
			{
				_db.ConnectionMutex.WaitOne();
				SQLPreparedCommand cmd = _db.Connection.PrepareCommand("DELETE FROM TrainingData WHERE ID = ?");
				if (cmd != null)
				{
					cmd.Reset();
					cmd.BindInt64Value(0, fid);
					cmd.Execute();
					cmd.Dispose();
					fid = -1;
				}
			}
			finally
			{
				_db.ConnectionMutex.ReleaseMutex();
			}
		}
		
		// this method should not just be called directly but only via synchronize of the queuehandler to avoid threading problems
		public override void insert()
		{
			try
			{
				_db.ConnectionMutex.WaitOne();
				string sql = "INSERT INTO TrainingData (PID, PointInTime, Distance, Speed, Power, Energy, Grade, RPM, Pulse, Gear, PulsePercent, Strokes, AvPower, MaxPower, StrokesPerMinute, CoordX, CoordY, GeoCoordX, GeoCoordY, Height, WithPulseArea, PulseAreaMin, PulseAreaMax, WithMaxPulse, MaxPulse, WithRPMArea, RPMAreaMin, RPMAreaMax, AutoPower, RangeType, InShadow, BrakeLevel,TargetPower) VALUES (";
				sql += "?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ";
                sql += "?, ?, ?, ?, ?, ?, ?, ?, ?, ";
                sql += "?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?,?)";

				SQLPreparedCommand cmd = _db.Connection.PrepareCommand(sql);
				if (cmd != null)
				{
					cmd.Reset();
					cmd.BindInt64Value(0, fpid);
					cmd.BindIntValue(1, fpointInTime);
					cmd.BindDoubleValue(2, fdistance);
					cmd.BindDoubleValue(3, fspeed);
					cmd.BindDoubleValue(4, fpower);
					cmd.BindDoubleValue(5, fenergy);
					cmd.BindDoubleValue(6, fgrade);
					cmd.BindDoubleValue(7, frpm);
					cmd.BindDoubleValue(8, fpulse);
					cmd.BindIntValue(9, fgear);
					cmd.BindDoubleValue(10, fpulsePercent);
					cmd.BindIntValue(11, fstrokes);
					cmd.BindDoubleValue(12, favpower);
					cmd.BindDoubleValue(13, fmaxpower);
					cmd.BindIntValue(14, fstrokesperminute);
					cmd.BindDoubleValue(15, fposition.X);
					cmd.BindDoubleValue(16, fposition.Y);
					cmd.BindDoubleValue(17, fpositionGeo.X);
					cmd.BindDoubleValue(18, fpositionGeo.Y);
					cmd.BindDoubleValue(19, fheight);
					cmd.BindIntValue(20, fwithPulseArea ? 1 : 0);
					cmd.BindDoubleValue(21, fpulseAreaMin);
					cmd.BindDoubleValue(22, fpulseAreaMax);
					cmd.BindIntValue(23, fwithMaxPulse ? 1 : 0);
					cmd.BindDoubleValue(24, fmaxPulse);
					cmd.BindIntValue(25, fwithRPMArea ? 1 : 0);
					cmd.BindDoubleValue(26, frpmAreaMin);
					cmd.BindDoubleValue(27, frpmAreaMax);
					cmd.BindIntValue(28, fAutoPower);
					cmd.BindIntValue(29, frangeType);
					cmd.BindIntValue(30, finShadow ? 1 : 0);
                    cmd.BindIntValue(31, fbrakeLevel);
                    cmd.BindIntValue(32, ftargetpower);
					cmd.Execute();
					cmd.Dispose();
				}
			}
			finally
			{
				_db.ConnectionMutex.ReleaseMutex();
			}
		}

		public override void execute()
		{
		}
		#endregion

		public void toXml(XmlWriter writer, Training parent)
		{
			toXml(writer, false, parent);
		}

		public void toXml(XmlWriter writer, bool minimizeData, Training parent)
		{
			NumberFormatInfo numFormInfo = new NumberFormatInfo();
			numFormInfo.NumberDecimalSeparator = ".";

			writer.WriteElementString("PointInTime", PointInTime.ToString());
			writer.WriteElementString("Distance", !minimizeData ? Distance.ToString(numFormInfo) : Distance.ToString("F5", numFormInfo));
			if (Speed > 0)
				writer.WriteElementString("Speed", !minimizeData ? Speed.ToString(numFormInfo) : Speed.ToString("F1", numFormInfo));
			if (Power > 0)
				writer.WriteElementString("Power", !minimizeData ? Power.ToString(numFormInfo) : Power.ToString("F0", numFormInfo));
            if (TargetPower > 0)
                writer.WriteElementString("TargetPower", TargetPower.ToString());
            if (BrakeLevel > 0)
                writer.WriteElementString("BrakeLevel", BrakeLevel.ToString(numFormInfo));
			writer.WriteElementString("Energy", Energy.ToString(minimizeData ? "F0" : "F2", numFormInfo));
			if (Grade != 0)
				writer.WriteElementString("Grade", !minimizeData ? Grade.ToString(numFormInfo) : Grade.ToString("F3", numFormInfo));
			if (RPM > 0)
				writer.WriteElementString("RPM", RPM.ToString("F0", numFormInfo));
			if (Pulse > 0)
				writer.WriteElementString("Pulse", Pulse.ToString("F0", numFormInfo));
			if (Gear > 0)
				writer.WriteElementString("Gear", Gear.ToString(numFormInfo));
			if (!minimizeData || PulsePercent > 0)
				writer.WriteElementString("PulsePercent", !minimizeData ? PulsePercent.ToString(numFormInfo) : PulsePercent.ToString("F1", numFormInfo));
			if (Strokes > 0)
				writer.WriteElementString("Strokes", Strokes.ToString(numFormInfo));
			if (AvPower > 0)
				writer.WriteElementString("AvPower", AvPower.ToString("F0", numFormInfo));
			if (MaxPower > 0)
				writer.WriteElementString("MaxPower", MaxPower.ToString("F0", numFormInfo));
			if (StrokesPerMinute > 0)
				writer.WriteElementString("StrokesPerMinute", StrokesPerMinute.ToString(numFormInfo));
			if (!minimizeData)
			{
				writer.WriteElementString("CoordX", Position.X.ToString(numFormInfo));
				writer.WriteElementString("CoordY", Position.Y.ToString(numFormInfo));
			}

			if (parent.CourseType == Common.CourseType.ctHeightProfile || parent.CourseType == Common.CourseType.ctHeightProfile2 || parent.CourseType == Common.CourseType.ctRouteNetwork)
			{
				writer.WriteElementString("GeoCoordX", !minimizeData ? PositionGeo.X.ToString(numFormInfo) : PositionGeo.X.ToString("F7", numFormInfo));
				writer.WriteElementString("GeoCoordY", !minimizeData ? PositionGeo.Y.ToString(numFormInfo) : PositionGeo.Y.ToString("F7", numFormInfo));
				writer.WriteElementString("Height", !minimizeData ? Height.ToString(numFormInfo) : Height.ToString("F3", numFormInfo));
			}

            if (WithPulseArea)
            {
                writer.WriteElementString("WithPulseArea", WithPulseArea.ToString());
                writer.WriteElementString("PulseAreaMin", PulseAreaMin.ToString("F0", numFormInfo));
                writer.WriteElementString("PulseAreaMax", PulseAreaMax.ToString("F0", numFormInfo));
            }

            if (WithMaxPulse)
            {
                writer.WriteElementString("WithMaxPulse", WithMaxPulse.ToString());
                writer.WriteElementString("MaxPulse", MaxPulse.ToString("F0", numFormInfo));
            }

            if (WithRPMArea)
            {
                writer.WriteElementString("WithRPMArea", WithRPMArea.ToString());
                writer.WriteElementString("RPMAreaMin", RPMAreaMin.ToString("F0", numFormInfo));
                writer.WriteElementString("RPMAreaMax", RPMAreaMax.ToString("F0", numFormInfo));
            }

			if (AutoPower > 0)
				writer.WriteElementString("AutoPower", AutoPower.ToString(numFormInfo));

			if (RangeType > 0)
				writer.WriteElementString("RangeType", RangeType.ToString());

			if (InShadow)
				writer.WriteElementString("InShadow", InShadow ? "1" : "0");

		}

		public void fromXML(XmlReader reader)
		{
			Point2D pos; pos = new Point2D();
			Point2D posgeo; posgeo = new Point2D();
			while (!reader.EOF)
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.Name)
					{
						case "PointInTime":
							PointInTime = reader.ReadElementContentAsInt();
							break;
						case "Distance":
							Distance = reader.ReadElementContentAsDouble();
							break;
						case "Speed":
							Speed = reader.ReadElementContentAsDouble();
							break;
						case "Power":
							Power = reader.ReadElementContentAsDouble();
							break;
                        case "TargetPower":
                            TargetPower = reader.ReadElementContentAsInt();
                            break;
                        case "BrakeLevel":
                            BrakeLevel = reader.ReadElementContentAsInt();
                            break;
						case "Energy":
							Energy = reader.ReadElementContentAsDouble();
							break;
						case "Grade":
							Grade = reader.ReadElementContentAsDouble();
							break;
						case "RPM":
							RPM = reader.ReadElementContentAsDouble();
							break;
						case "Pulse":
							Pulse = reader.ReadElementContentAsDouble();
							break;
						case "Gear":
							Gear = reader.ReadElementContentAsInt();
							break;
						case "PulsePercent":
							PulsePercent = reader.ReadElementContentAsDouble();
							break;
						case "Strokes":
							Strokes = reader.ReadElementContentAsInt();
							break;
						case "AvPower":
							AvPower = reader.ReadElementContentAsDouble();
							break;
						case "MaxPower":
							MaxPower = reader.ReadElementContentAsDouble();
							break;
						case "StrokesPerMinute":
							StrokesPerMinute = reader.ReadElementContentAsInt();
							break;
						case "CoordX":
							pos.X = reader.ReadElementContentAsDouble();
							break;
						case "CoordY":
							pos.Y = reader.ReadElementContentAsDouble();
							break;
						case "GeoCoordX":
							posgeo.X = reader.ReadElementContentAsDouble();
							break;
						case "GeoCoordY":
							posgeo.Y = reader.ReadElementContentAsDouble();
							break;
						case "Height":
							Height = reader.ReadElementContentAsDouble();
							break;
						case "WithPulseArea":
							WithPulseArea = Common.StringToBool(reader.ReadElementContentAsString());
							break;
						case "PulseAreaMin":
							PulseAreaMin = reader.ReadElementContentAsDouble();
							break;
						case "PulseAreaMax":
							PulseAreaMax = reader.ReadElementContentAsDouble();
							break;
						case "WithMaxPulse":
							WithMaxPulse = Common.StringToBool(reader.ReadElementContentAsString());
							break;
						case "MaxPulse":
							MaxPulse = reader.ReadElementContentAsDouble();
							break;
						case "WithRPMArea":
							WithRPMArea = Common.StringToBool(reader.ReadElementContentAsString());
							break;
						case "RPMAreaMin":
							RPMAreaMin = reader.ReadElementContentAsDouble();
							break;
						case "RPMAreaMax":
							RPMAreaMax = reader.ReadElementContentAsDouble();
							break;
						case "AutoPower":
							AutoPower = reader.ReadElementContentAsInt();
							break;
						case "RangeType":
							RangeType = reader.ReadElementContentAsInt();
							break;
						case "InShadow":
							 InShadow = Common.StringToBool(reader.ReadElementContentAsString());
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
			Position = pos;
			PositionGeo = posgeo;
			reader.Dispose();
		}

        public BinMsgIOV2 toBinary(uint dataMask)
        {
            BinMsgIOV2 msg = new BinMsgIOV2();
            msg.initWriter();
            msg.writeMessageType(Common.BinaryMsgType.mtTrainingPointData);
            msg.writeShortValue((short)Common.BinaryExportVersion);
            msg.writeIntValue((int)(dataMask));
            msg.writeIntValue(this.PointInTime);
            msg.writeFloatValue((float)this.Distance);
            msg.writeFloatValue((float)this.Energy);
            msg.writeShortValue((short)Math.Round(this.Pulse));
            msg.writeFloatValue((float)this.Speed);
            if ((dataMask & Common.Bit_00000000_00000001) != 0)  // Power
                msg.writeShortValue((short)Math.Round(this.Power));
            if ((dataMask & Common.Bit_00000000_00000010) != 0)  // RPM
                msg.writeShortValue((short)Math.Round(this.RPM));
            if ((dataMask & Common.Bit_00000000_00000100) != 0) // Grade
                msg.writeFloatValue((float)this.Grade);
            if ((dataMask & Common.Bit_00000000_00001000) != 0) // Gear
                msg.writeByteValue((byte)this.Gear);
            if ((dataMask & Common.Bit_00000000_00010000) != 0) // PulsePercent
                msg.writeFloatValue((float)this.PulsePercent);

            if ((dataMask & Common.Bit_00000000_00100000) != 0) // Geo Position and height
            {
                msg.writeDoubleValue(this.PositionGeo.X);
                msg.writeDoubleValue(this.PositionGeo.Y);
                msg.writeFloatValue((float)this.Height);
            }
            if ((dataMask & Common.Bit_00000000_01000000) != 0) // AutoPower
                msg.writeShortValue((short)this.AutoPower);
            if ((dataMask & Common.Bit_00000000_10000000) != 0) // Strokes, Power, Strokes FreqW
            {
                msg.writeShortValue((short)this.Strokes);
                msg.writeShortValue((short)Math.Round(this.AvPower));
                msg.writeShortValue((short)Math.Round(this.MaxPower));
                msg.writeShortValue((short)this.StrokesPerMinute);
            }
            if ((dataMask & Common.Bit_00001000_00000000) != 0) // PulseArea
            {
                msg.writeByteValue((byte)(this.WithPulseArea ? 1 : 0));
                msg.writeShortValue((short)Math.Round(this.PulseAreaMin));
                msg.writeShortValue((short)Math.Round(this.PulseAreaMax));
            }
            if ((dataMask & Common.Bit_00010000_00000000) != 0) // No Pulse High
            {
                msg.writeByteValue((byte)(this.WithMaxPulse ? 1 : 0));
                msg.writeShortValue((short)Math.Round(this.MaxPulse));
            }
            if ((dataMask & Common.Bit_00100000_00000000) != 0) // No RPM Range
            {
                msg.writeByteValue((byte)(this.WithRPMArea? 1 : 0));
                msg.writeShortValue((short)Math.Round(this.RPMAreaMin));
                msg.writeShortValue((short)Math.Round(this.RPMAreaMax));
            }
            if ((dataMask & Common.Bit_01000000_00000000) != 0) // RangeType
                msg.writeShortValue((short)this.RangeType);
            if ((dataMask & Common.Bit_10000000_00000000) != 0) // In Shadow
                msg.writeByteValue((byte)(this.InShadow ? 1 : 0));
            if ((dataMask & Common.Bit_00000000_10000000) != 0) // BrakeLevel
                msg.writeByteValue((byte)this.BrakeLevel);
            if ((dataMask & Common.Bit_00000000_00000001) != 0) // Power
                msg.writeShortValue((short)this.TargetPower);
            return msg;
        }

        public bool fromBinary(BinMsgIOV2 msg)
        {
            msg.reset();
            if (msg.getMessageType() == Common.BinaryMsgType.mtTrainingPointData)
            {
                int version = msg.getShortValue();
                if (version >= 10000)
                {
                    uint dataMask = (uint)msg.getIntValue();
                    this.PointInTime = msg.getIntValue();
                    this.Distance = msg.getFloatValue();
                    this.Energy = msg.getFloatValue();
                    this.Pulse = msg.getShortValue();
                    this.Speed = msg.getFloatValue();
                    if ((dataMask & Common.Bit_00000000_00000001) != 0)  // Power
                        this.Power = msg.getShortValue();
                    if ((dataMask & Common.Bit_00000000_00000010) != 0)  // RPM
                        this.RPM = msg.getShortValue();
                    if ((dataMask & Common.Bit_00000000_00000100) != 0) // Grade
                        this.Grade = msg.getFloatValue();
                    if ((dataMask & Common.Bit_00000000_00001000) != 0) // Gear
                        this.Gear = msg.getByteValue();
                    if ((dataMask & Common.Bit_00000000_00010000) != 0) // PulsePercent
                        this.PulsePercent = msg.getFloatValue();

                    if ((dataMask & Common.Bit_00000000_00100000) != 0) // Geo Position and height
                    {
                        this.PositionGeo = new Point2D(msg.getDoubleValue(), msg.getDoubleValue());
                        this.Height = msg.getFloatValue();
                    }
                    if ((dataMask & Common.Bit_00000000_01000000) != 0) // AutoPower
                        this.AutoPower = msg.getShortValue();
                    if ((dataMask & Common.Bit_00000000_10000000) != 0) // Strokes, Power, Strokes FreqW
                    {
                        this.Strokes = msg.getShortValue();
                        this.AvPower = msg.getShortValue();
                        this.MaxPower = msg.getShortValue();
                        this.StrokesPerMinute = msg.getShortValue();
                    }
                    if ((dataMask & Common.Bit_00001000_00000000) != 0) // PulseArea
                    {
                        this.WithPulseArea = (msg.getByteValue() == 1 ? true : false);
                        this.PulseAreaMin = msg.getShortValue();
                        this.PulseAreaMax = msg.getShortValue();
                    }
                    if ((dataMask & Common.Bit_00010000_00000000) != 0) // No Pulse High
                    {
                        this.WithMaxPulse = (msg.getByteValue() == 1 ? true : false);
                        this.MaxPulse = msg.getShortValue();
                    }
                    if ((dataMask & Common.Bit_00100000_00000000) != 0) // No RPM Range
                    {
                        this.WithRPMArea = (msg.getByteValue() == 1 ? true : false);
                        this.RPMAreaMin = msg.getShortValue();
                        this.RPMAreaMax = msg.getShortValue();
                    }
                    if ((dataMask & Common.Bit_01000000_00000000) != 0) // RangeType
                        this.RangeType = msg.getShortValue();
                    if ((dataMask & Common.Bit_10000000_00000000) != 0) // In Shadow
                        this.InShadow = (msg.getByteValue() == 1 ? true : false);
                    if ((version >= 10001) && (dataMask & Common.Bit_00000000_10000000) != 0) // BrakeLevel
                        this.BrakeLevel = msg.getByteValue();
                    if ((version >= 10007) && (dataMask & Common.Bit_00000000_00000001) != 0) // TargetPower
                        this.TargetPower = msg.getShortValue();
                    return true;
                }
            }
            return false;
        }

		#region INSERT_ACCESSORS
		public Int64 ID
		{
			get {return fid;}
			set {fid = value;}
		}

		public int ParentID
		{
			get {return fpid;}
			set {fpid = value;}
		}

		public double Grade
		{
			get {return fgrade;}
			set {fgrade = value;}
		}

		public int PointInTime
		{
			get {return fpointInTime;}
			set {fpointInTime = value;}
		}

        public DateTime PointInTimeTS
        {
            get {
                return DateTime.Today.Add(TimeSpan.FromSeconds(fpointInTime+1));
            }
        }

		public double Power
		{
			get {return fpower;}
			set {fpower = value;}
		}

        public Int32 TargetPower
        {
            get { return ftargetpower; }
            set { ftargetpower = value; }
        }

        public Int32 BrakeLevel
        {
            get { return fbrakeLevel; }
            set { fbrakeLevel = value; }
        }

		public double Pulse
		{
			get {return fpulse;}
			set {fpulse = value;}
		}

		public double RPM
		{
			get {return frpm;}
			set {frpm = value;}
		}

		public double Speed
		{
			get {return fspeed;}
			set {fspeed = value;} // km/h	
		}

		public double Pace
		{
			get {
				if (fspeed != 0)
					return (1000 / (fspeed / 3.6)) / 60; 
				else
					return 0.0;
					}
		} // min/km

		public double Distance
		{
			get {return fdistance;}
			set {fdistance = value;}
		} // km

        public double DistanceInMeter
        {
            get { return fdistance * 1000; }
        } // m

		public double Energy
		{
			get {return fenergy;}
			set {fenergy = value;}
		}

		public int Gear
		{
			get {return fgear;}
			set {fgear = value;}
		}

		public double PulsePercent
		{
			get {return fpulsePercent;}
			set {fpulsePercent = value;}
		}
		
		public Point2D Position
		{
			get {return fposition;}
			set {fposition = value;}
		}

        public Point2D PositionGeo
        {
            get { return fpositionGeo; }
            set { fpositionGeo = value; }
        }

        public double Height
        {
            get { return fheight; }
            set { fheight = value; }
        }

		public int AutoPower
		{
			get {return fAutoPower;}
			set {fAutoPower = value;}
		}

		public int Strokes
		{
			get {return fstrokes;}
			set {fstrokes = value;}
		}

		public double AvPower
		{
			get {return favpower;}
			set {favpower = value;}
		}

		public double MaxPower
		{
			get {return fmaxpower;}
			set {fmaxpower = value;}
		}

		public int StrokesPerMinute
		{
			get {return fstrokesperminute;}
			set {fstrokesperminute = value;}
		}

        public double PulseAreaMax { get => fpulseAreaMax; set => fpulseAreaMax = value; }
        public double PulseAreaMin { get => fpulseAreaMin; set => fpulseAreaMin = value; }
        public double MaxPulse { get => fmaxPulse; set => fmaxPulse = value; }
        public double RPMAreaMin { get => frpmAreaMin; set => frpmAreaMin = value; }
        public double RPMAreaMax { get => frpmAreaMax; set => frpmAreaMax = value; }
        public bool WithPulseArea { get => fwithPulseArea; set => fwithPulseArea = value; }
        public bool WithMaxPulse { get => fwithMaxPulse; set => fwithMaxPulse = value; }
        public bool WithRPMArea { get => fwithRPMArea; set => fwithRPMArea = value; }

        public int RangeType
        {
            get { return frangeType; }
            set { frangeType = value; }
        }

        public bool InShadow
		{
			get {return finShadow;}
			set {finShadow = value;}
		}

		#endregion
	}
}
