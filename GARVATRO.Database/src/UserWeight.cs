/*
 * Records one weight measurement for a user, keeping its time in both local and UTC form. It
 * converts to and from a binary message that carries only the UTC time and the weight.
 */
using System;
using System.Collections.Generic;

using GARVATRO.Database;
using PELLERIX.BinaryPCL;

namespace GARVATRO.Database
{
	public class UserWeight
	{
		internal const string TableName = "UserWeight";
		internal static List<DBTableColumn> Columns;

		private int fid;
		private int fuserID;
		private DateTime fdt;
		private DateTime fdtUTC;
		private double fweight;

		static UserWeight()
		{
			Columns = new List<DBTableColumn>() { 
				new DBTableColumn("ID", DBColumnType.INTEGER, DBConstraint.NULL, true, true),
				new DBTableColumn("PID", DBColumnType.INTEGER, DBConstraint.NULL, false, true),
				new DBTableColumn("Time", DBColumnType.TEXT, DBConstraint.NULL, false, true),
				new DBTableColumn("Weight", DBColumnType.REAL, DBConstraint.NULL, false, true),
				new DBTableColumn("TimeUTC", DBColumnType.TEXT, DBConstraint.NULL, false, true),
			};
		}

		public UserWeight()
		{
			fid = -1;
		}

		/// <summary>
		/// An id of 0 already counts as valid; only negative ids do not.
		/// </summary>
		public bool Valid
		{
			get { return (-1 < fid); }
		}

		public int ID
		{
			get { return fid; }
			set { fid = value; }
		}

		public int UserID
		{
			get { return fuserID; }
			set { fuserID = value; }
		}

		public DateTime Time
		{
			get { return fdt; }
			// Each time setter also updates the other field, so Time and TimeUTC stay in step. An
			// Unspecified value is treated as local by ToUniversalTime here and as UTC by
			// ToLocalTime in the TimeUTC setter.
			set { fdt = value; fdtUTC = fdt.ToUniversalTime(); }
		}

		public DateTime TimeUTC
		{
			get { return fdtUTC; }
			set { fdtUTC = value; fdt = fdtUTC.ToLocalTime(); }
		}

		public double Weight
		{
			get { return fweight; }
			set { fweight = value; }
		}

		public BinMsgIOV2 toBinary()
		{
			BinMsgIOV2 msg = new BinMsgIOV2();
			msg.initWriter();
			msg.writeMessageType((short)Common.BinaryMessageType.UserWeight);
			msg.writeShortValue((short)Common.BinaryExportVersion);

			// Sent to whole seconds, so fractions are lost; ID and UserID are not sent.
			msg.writeStringValue(fdtUTC.ToString("yyyy-MM-dd HH:mm:ss"));
			msg.writeFloatValue((float)fweight);
			return msg;
		}

        public bool fromBinary(BinMsgIOV2 msg)
		{
			msg.reset();
            if ((short)Common.BinaryMessageType.UserWeight == msg.getMessageType())
			{
				int version = msg.getShortValue();
                if (version >= 10000)
				{
					// The parsed string has Unspecified kind, which the TimeUTC setter's
					// ToLocalTime treats as UTC, so Time is rebuilt in local time. False is
					// returned for a wrong message type or a version below 10000.
					TimeUTC = Convert.ToDateTime(msg.getStringValue());
					Weight = msg.getFloatValue();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Sets only the local time and leaves fdtUTC unchanged, unlike the Time setter;
		/// setTimeUTCRaw does the same for the UTC field.
		/// </summary>
		internal void setTimeRaw(DateTime dt)
		{
			fdt = dt;
		}

		internal void setTimeUTCRaw(DateTime dt)
		{
			fdtUTC = dt;
		}
	}
}
