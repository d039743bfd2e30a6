namespace GARVATRO.CourseManager
{
	/// <summary>
	/// Defines a single or multiple course legs.
	/// </summary>
	public class CourseLeg
	{
		private string _name;
		private double _startDistance;
		private double _targetDistance;

		/// <summary>
		/// Empty constructor.
		/// </summary>
		public CourseLeg()
		{
			_name = "";
			// -1 marks a distance that has not been set. The start distance is optional, so
			// callers have to check for a negative value before using either distance.
			_startDistance = -1.0;
			_targetDistance = -1.0;
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		public CourseLeg(CourseLeg l)
		{
			_name = l._name;
			_startDistance = l._startDistance;
			_targetDistance = l._targetDistance;
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Starting distance for this leg (optional).
		/// </summary>
		public double StartDistance
		{
			get { return _startDistance; }
			set { _startDistance = value; }
		}

		/// <summary>
		/// Uses the same -1 sentinel as StartDistance. No order between the start and target
		/// distances is enforced.
		/// </summary>
		public double TargetDistance
		{
			get { return _targetDistance; }
			set { _targetDistance = value; }
		}
	}
}
