using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Charts
{
    /// <summary>
    /// Represents a scale that colorizes a map based on a custom set of <see cref="System.Windows.Media.Color"/>.
    /// </summary>
    [WidgetModule("GeographicMap")]
    public class CustomPaletteColorScale : ColorScale
    {
        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPaletteColorScale"/> class.
        /// </summary>
        public CustomPaletteColorScale()
        {
            _transparent = Colors.Transparent;
            _palette = new ObservableCollection<Color>();
            _palette.CollectionChanged += Palette_CollectionChanged;
        }
        #endregion


        #region Properties

        #region Public properties

        #region CustomPaletteColorScale MinimumValue property

        private const string MinimumValuePropertyName = "MinimumValue";

        #region MinimumValue Dependency Property

        /// <summary>
        /// Identifies the <see cref="MinimumValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty =
            DependencyProperty.Register("MinimumValue", typeof(double), typeof(CustomPaletteColorScale), new PropertyMetadata(double.NaN,
                (sender, e) =>
                {
                    (sender as CustomPaletteColorScale).PropertyUpdated("MinimumValue", e.OldValue, e.NewValue);
                }));

        #endregion

        /// <summary>
        /// A double value identifying the minimum value for the color scale.
        /// If it is NaN, the actual minimum value of the data.
        /// </summary>
        public double MinimumValue
        {
            get
            {
                return (double)GetValue(MinimumValueProperty);
            }
            set
            {
                SetValue(MinimumValueProperty, value);
            }
        }

        #endregion // CustomPaletteColorScale MinimumValue property

        #region CustomPaletteColorScale MaximumValue property

        private const string MaximumValuePropertyName = "MaximumValue";

        #region MaximumValue Dependency Property

        /// <summary>
        /// Identifies the <see cref="MaximumValue"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumValueProperty =
            DependencyProperty.Register("MaximumValue", typeof(double), typeof(CustomPaletteColorScale), new PropertyMetadata(double.NaN,
                (sender, e) =>
                {
                    (sender as CustomPaletteColorScale).PropertyUpdated("MaximumValue", e.OldValue, e.NewValue);
                }));

        #endregion

        /// <summary>
        /// A double value identifying the maximum value for the color scale.
        /// If it is NaN, the actual maximum value of the data.
        /// </summary>
        public double MaximumValue
        {
            get
            {
                return (double)GetValue(MaximumValueProperty);
            }
            set
            {
                SetValue(MaximumValueProperty, value);
            }
        }

        #endregion // CustomPaletteColorScale MaximumValue property

        #region CustomPaletteColorScale Palette property


        private const string PalettePropertyName = "Palette";
        private ObservableCollection<Color> _palette;

        /// <summary>
        /// A collection of colors used to colorize series values.
        /// </summary>
        [WFSuppressWidgetMember()]
        [TypeConverter(typeof(ColorCollectionConverter))]
        public ObservableCollection<Color> Palette
        {
            get
            {
                return _palette;
            }
            set
            {
                // The handler is moved from the old collection to the new one so that edits to a
                // collection that was replaced no longer raise changes on this scale.
                if (_palette != null)
                {
                    _palette.CollectionChanged -= new NotifyCollectionChangedEventHandler(Palette_CollectionChanged);
                }

                _palette = value;

                if (_palette != null)
                {
                    _palette.CollectionChanged += new NotifyCollectionChangedEventHandler(Palette_CollectionChanged);
                }

                // Old and new are both the current collection here, because the reference was
                // already replaced above; listeners only learn that the palette changed.
                PropertyUpdated(PalettePropertyName, Palette, Palette);
            }
        }

        /// <summary>
        /// Adding, removing or replacing a palette entry raises the same notification as assigning
        /// a new palette, so dependent series redraw.
        /// </summary>
        private void Palette_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            PropertyUpdated(PalettePropertyName, Palette, Palette);
        }
        
        #endregion // CustomPaletteColorScale Palette property

        #endregion // Public properties
        
        #region Private/Internal properties

        private Color _transparent;

        /// <summary>
        /// GetColor reads these cached copies instead of calling GetValue on each call; they are
        /// kept in step by PropertyUpdated.
        /// </summary>
        private double _cachedMinimum = double.NaN;
        private double _cachedMaximum = double.NaN;
        /// <summary>
        /// Starts at the enum's zero value rather than being read from InterpolationModeProperty,
        /// and changes only when the mode property raises a change.
        /// </summary>
        private ColorScaleInterpolationMode _cachedInterpolationMode;
        /// <summary>
        /// Starts as true to match the NaN default of MinimumValue and MaximumValue, so the data
        /// extrema are used until a limit is set.
        /// </summary>
        private bool _cachedMinimumIsNaN = true;
        private bool _cachedMaximumIsNaN = true;

        private const string InterpolationModePropertyName = "InterpolationMode";

        #endregion

        #endregion

        #region Methods
        /// <summary>
        /// Called when a property has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected override void PropertyUpdated(string propertyName, object oldValue, object newValue)
        {
            // The base call raises PropertyChanged before the cached fields below are refreshed,
            // so a listener that reads the scale during the event still sees the old cached
            // minimum, maximum or mode.
            base.PropertyUpdated(propertyName, oldValue, newValue);
            if (propertyName == MinimumValuePropertyName)
            {
                _cachedMinimum = this.MinimumValue;
                _cachedMinimumIsNaN = double.IsNaN(_cachedMinimum);
            }
            else if (propertyName == MaximumValuePropertyName)
            {
                _cachedMaximum = this.MaximumValue;
                _cachedMaximumIsNaN = double.IsNaN(_cachedMaximum);
            }
            else if (propertyName == InterpolationModePropertyName)
            {
                _cachedInterpolationMode = this.InterpolationMode;
            }
        }
        /// <summary>
        /// Returns the <see cref="System.Windows.Media.Color"/> for a value. Internal use only.
        /// </summary>
        public override Color GetColor(double value, double defaultMinimum, double defaultMaximum, IList<double> valueColumn)
        { 
            // An empty or null palette, or a null value column, yields transparent. The column is
            // only tested for null and is not read further.
            bool extremaSpecified = (_palette != null && _palette.Count > 0 && valueColumn != null);

            if (!extremaSpecified)
                return _transparent;

            //min and max take specific values if applicable,
            //but fall back on data min max or axis extents.
            double min = this._cachedMinimumIsNaN ? defaultMinimum : this._cachedMinimum;
            double max = this._cachedMaximumIsNaN ? defaultMaximum : this._cachedMaximum;

            // Example: value 15 with min 10 and max 20 gives 0.5. When min equals max the result
            // is NaN or infinite, and the value is treated as out of range.
            double colorNormalized = (value - min) / (max - min);

            // Choose out of range color.
            bool isOutOfRange = double.IsNaN(colorNormalized) || double.IsInfinity(colorNormalized) ||
                colorNormalized < 0d || colorNormalized > 1d;
            if (isOutOfRange)
                return _transparent;

            // Find the exact fractional index of the color to display and cache a few relevant values.
            double indexExact = colorNormalized * (_palette.Count - 1);

            if (this._cachedInterpolationMode == ColorScaleInterpolationMode.InterpolateHSV || this._cachedInterpolationMode == ColorScaleInterpolationMode.InterpolateRGB)
            {
                double indexLow = Math.Floor(indexExact);
                double indexHigh = Math.Ceiling(indexExact);

                Color colorLow = _palette[(int)indexLow];
                Color colorHigh = _palette[(int)indexHigh];

                // The ratio is the position between the two neighbors. Example: index 2.4 blends
                // palette[2] and palette[3] at 0.4. At a whole index, low equals high and the
                // ratio is 0.
                double ratio = indexExact - indexLow;

                Infragistics.InterpolationMode interpMode = (this._cachedInterpolationMode == ColorScaleInterpolationMode.InterpolateHSV) ? Infragistics.InterpolationMode.HSV : Infragistics.InterpolationMode.RGB;

                return ColorUtil.GetInterpolation(colorLow, ratio, colorHigh, interpMode);
            }
            else
            {
                // Math.Round uses banker's rounding by default, so a midpoint such as 2.5 goes to
                // 2 and 3.5 goes to 4.
                int index = (int)Math.Round(indexExact);

                return _palette[index];
            }
        }

        /// <summary>
        /// Gets or sets whether interpolates the colors in the palette between the two colors closest to the specified value.
        /// </summary>
        public ColorScaleInterpolationMode InterpolationMode
        {
            get
            {
                return (ColorScaleInterpolationMode)GetValue(InterpolationModeProperty);
            }
            set
            {
                SetValue(InterpolationModeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="InterpolationMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty InterpolationModeProperty =
            DependencyProperty.Register("InterpolationMode", typeof(ColorScaleInterpolationMode), typeof(CustomPaletteColorScale), new PropertyMetadata(ColorScaleInterpolationMode.Select,
                (sender, e) =>
                {
                    (sender as CustomPaletteColorScale).PropertyUpdated("InterpolationMode", e.OldValue, e.NewValue);
                }));

        #endregion
    }
}
