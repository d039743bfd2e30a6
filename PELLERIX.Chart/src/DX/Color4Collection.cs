namespace PELLERIX.Chart.DX
{
    using SharpDX;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text;
    using PELLERIX.Chart.DX.Utilities;

    /// <summary>
    /// Represents a collection of vectors that can be accessed by index.
    /// </summary>
    /// <remarks>
    /// This class is exactly like <see cref="FastList{T}"/> except that it provides type conversion routines for parsing chained 4-component vector strings.
    /// </remarks>
    [System.ComponentModel.TypeConverter(typeof(Color4CollectionConverter))]
    [System.Serializable]
    public sealed class Color4Collection : FastList<Color4>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Color4Collection"/> class.
        /// </summary>
        public Color4Collection() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Color4Collection"/> class.
        /// </summary>
        /// <param name="capacity">The number of elements that the new list can initially store.</param>
        public Color4Collection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Color4Collection"/> class.
        /// </summary>
        /// <param name="items">The collection whose elements are copied to the new list.</param>
        public Color4Collection(IEnumerable<Color4> items) : base(items) { }

        /// <summary>
        /// Converts a <see cref="string"/> into a <see cref="FastList&lt;Color4&gt;"/>
        /// </summary>
        public static new Color4Collection Parse(string source)
        {
            // Invariant culture makes '.' the decimal separator on every machine, so ',' is free
            // to split components.
            IFormatProvider formatProvider = CultureInfo.InvariantCulture;
            var helper = new TokenizerHelper(source, formatProvider);
            var vectorCollection = new Color4Collection();

            // Each colour takes four tokens in a row, in red, green, blue, alpha order. When no
            // token is found the result is an empty collection.
            while (helper.NextToken())
            {
                var arr = new Color4(
                    Convert.ToSingle(helper.GetCurrentToken(), formatProvider),
                    Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                    Convert.ToSingle(helper.NextTokenRequired(), formatProvider),
                    Convert.ToSingle(helper.NextTokenRequired(), formatProvider)
                );
                vectorCollection.Add(arr);
            }

            return vectorCollection;
        }

        /// <summary>
        /// Converts this <see cref="FastList&lt;Color4&gt;"/> into a <see cref="string"/>.
        /// </summary>
        public string ConvertToString(string format, IFormatProvider provider)
        {
            // An empty collection gives an empty string.
            if (this.Count == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();

            for (int i = 0; i < this.Count; i++)
            {
                // Writes one "r,g,b,a" group per colour with single spaces between groups, for
                // example "1,0,0,1 0,0,1,0.5". Parse reads with invariant culture, so pass an
                // invariant provider when the text will be read back. A provider with ',' as
                // decimal separator would give text that does not split back into four components.
                sb.AppendFormat(
                    provider,
                    "{0},{1},{2},{3}",
                    this[i].Red,
                    this[i].Green,
                    this[i].Blue,
                    this[i].Alpha);

                if (i != (this.Count - 1)) { sb.Append(" "); }
            }

            return sb.ToString();
        }
    }
}
