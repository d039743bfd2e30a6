using static GARVATRO.Database.Common;
using WMGeo;

namespace GARVATRO.CourseManager 
{
	/// <summary>
	/// Describes a printable label.
	/// </summary>
	public class CourseLabel
	{
		private string name;
		private Point2D position;
		private bool asSign;
		private uint backgroundColor;
		private uint foregroundColor;
		private uint borderColor;

		/// <summary>
		/// Empty constructor, set defaults in here.
		/// </summary>
		public CourseLabel()
		{
			asSign = false;
			// Colours are 32-bit values that start with 0xFF. The default is 0xFFFFFF00 for the
			// background, with black text and a black border.
			backgroundColor = 0xFFFFFF00;
			foregroundColor = 0xFF000000;
			borderColor = 0xFF000000;
		}

		/// <summary>
		/// Constructor for a deep copy of this class.
		/// </summary>
		/// <param name="cl">An instance of CourseLabel.</param>
		public CourseLabel(CourseLabel cl)
		{
			this.name = cl.name;
			this.position = cl.position;
			this.asSign = cl.asSign;
			this.backgroundColor = cl.backgroundColor;
			this.foregroundColor = cl.foregroundColor;
			this.borderColor = cl.borderColor;
		}

		/// <summary>
		/// Gets or sets the label's visible textual name.
		/// </summary>
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// Gets or sets the untransformed world position of the label.
		/// </summary>
		public Point2D Position
		{
			get { return this.position; }
			set { this.position = value; }
		}

		/// <summary>
		/// Gets or sets a flag if this label is shown as a sign (quadratic, with black border).
		/// </summary>
		public bool AsSign
		{
			get { return this.asSign; }
			set { this.asSign = value; }
		}

		public uint BackgroundColor
		{
			get { return backgroundColor; }
			set { backgroundColor = value; }
		}

		public uint ForegroundColor
		{
			get { return foregroundColor; }
			set { foregroundColor = value; }
		}

		public uint BorderColor
		{
			get { return borderColor; }
			set { borderColor = value; }
		}

	} //class
} //namespace
