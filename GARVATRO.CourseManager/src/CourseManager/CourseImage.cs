using System;

namespace GARVATRO.CourseManager 
{
	/// <summary>
	/// Defines the properties for an image that will be in the course database.
	/// </summary>
	public class CourseImage
	{
		public const string TypeThumb128 = "Thumb128";
		public const string TypeThumb256 = "Thumb256";
		public const string TypePreview = "Preview";

		private byte[] _content;
		private string _contentURL;
		private string _type;
		private int _width;
		private int _height;

		/// <summary>
		/// Empty constructor, call default constructor for this object.
		/// </summary>
		public CourseImage()
		{
			_content = null;
			_contentURL = null;
			_type = null;
			_width = 0;
			_height = 0;
		}

		/// <summary>
		/// Creates a new CourseImage object filled with the object given.
		/// </summary>
		public CourseImage(CourseImage ci)
		{
			// The content bytes are copied into a new array, so the copy never shares the source's
			// buffer. A null Content stays null.
			_content = null;
			if (ci._content != null)
			{
				_content = new byte[ci._content.Length];
				ci._content.CopyTo(_content, 0);
			}
			_type = ci._type;
			_width = ci._width;
			_height = ci._height;
			// The URL is copied as is. Content and ContentURL are independent of each other, and
			// either one may be null.
			_contentURL = ci._contentURL;
		}

		/// <summary>
		/// Gets or sets the image content as an array of bytes.
		/// </summary>
		public byte[] Content
		{
			get { return _content; }
			set { _content = value; }
		}

		/// <summary>
		/// URL to the content.
		/// </summary>
		public string ContentURL
		{
			get { return _contentURL; }
			set { _contentURL = value; }
		}

		/// <summary>
		/// Gets or sets the type of the image.
		/// </summary>
		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public bool IsThumb128
		{
			// Exact, case-sensitive match against the type constants. Any other Type string, or a
			// null one, makes all three flags false.
			get { return Type == TypeThumb128; }
		}

		public bool IsThumb256
		{
			get { return Type == TypeThumb256; }
		}

		public bool IsPreview
		{
			get { return Type == TypePreview; }
		}

		/// <summary>
		/// Gets or sets the width of the image (unscaled!).
		/// </summary>
		public int Width
		{
			get { return _width; }
			set { _width = value; }
		}

		/// <summary>
		/// Gets or sets the height of the image (unscaled!).
		/// </summary>
		public int Height
		{
			get { return _height; }
			set { _height = value; }
		}

	} //class
} //namespace
