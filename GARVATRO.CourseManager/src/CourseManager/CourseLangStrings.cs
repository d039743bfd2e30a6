using System;

namespace GARVATRO.CourseManager 
{
	/// <summary>
	/// This struct holds strings in several locales.
	/// </summary>
	public class CourseLangStrings
	{
		private ushort lang;
		private string name;
		private string comment1;
		private string comment2;
		private string virtDir;
		private string _urlToVideo;

		/// <summary>
		/// The empty constructor.
		/// </summary>
		public CourseLangStrings()
		{
			// Language 0 is the default before any language is assigned.
			lang = 0;
			_urlToVideo = "";
		}

		//constructor for a deep copy of the object.
		public CourseLangStrings(CourseLangStrings inst)
		{
			this.lang = inst.lang;
			this.name = inst.name;
			this.comment1 = inst.comment1;
			this.comment2 = inst.comment2;
			this.virtDir = inst.virtDir;
			this._urlToVideo = inst._urlToVideo;
		}

			
		/// <summary>
		/// //identifier, # and language ID as defined in CommonMisc.cs
		/// </summary>
		public ushort Language
		{
			get { return this.lang; }
			set { this.lang = value; }
		}

		/// <summary>
		/// Name of the course.
		/// </summary>
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
		
		/// <summary>
		/// First Comment for the course.
		/// </summary>
		public string Comment1
		{
			get 
			{
				// A comment that holds only whitespace and line breaks reads back as "". Any other
				// text has its line breaks removed, but unlike CourseHeader it is not trimmed, so
				// " a\nb " gives " ab ".
				if (this.comment1==null || this.comment1.Trim().Replace("\n","").Replace("\r","")=="")
					return "";
				else
					return this.comment1.Replace("\n","").Replace("\r","");
			}
			set { this.comment1 = value; }
		}
		
		/// <summary>
		/// Second Comment for the course.
		/// </summary>
		public string Comment2
		{
			get 
			{
				if (this.comment2==null || this.comment2.Trim().Replace("\n","").Replace("\r","")=="")
					return "";
				else
					return this.comment2.Replace("\n","").Replace("\r","");
			}
			set { this.comment2 = value; }
		}

		/// <summary>
		/// Virtual directory within the course managment.
		/// </summary>
		public string VirtualDirectory
		{
			get 
			{
				// Same rule as the comments: a value that is empty after trimming gives "", and
				// otherwise the line breaks are removed while the outer spaces are kept.
				if (this.virtDir==null || this.virtDir.Trim().Replace("\n","").Replace("\r","")=="")
					return "";
				else
					return this.virtDir.Replace("\n","").Replace("\r","");
			}
			set { this.virtDir = value; }
		}

		public string URLToVideo
		{
			get 
			{
				// The URL gets the same normalization. It starts as "", so an unset URL and a
				// blank URL read back the same.
				if (this._urlToVideo==null || this._urlToVideo.Trim().Replace("\n","").Replace("\r","")=="")
					return "";
				else
					return this._urlToVideo.Replace("\n","").Replace("\r","");
			}
			set { this._urlToVideo = value; }
		}

	} //class
} //namespace
