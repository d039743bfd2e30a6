/*
 * Holds an application's theme palette as bindable Color properties, plus a background image path
 * and a computed background brush, and raises a change notification from each setter. Themes move
 * in and out by reflection. LoadTheme copies entries from a theme's Colors dictionary onto the
 * properties with matching names, and FillTheme writes every Color property back into that
 * dictionary. The constructor subscribes to the object's own PropertyChanged, so each notification
 * other than CurrentColorTheme re-raises CurrentColorTheme and sets the Changed flag. LoadTheme
 * clears that flag once it has applied a theme.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using PELLERIX.Common;
namespace GARVATRO {

    public class GARVATROColors : PropertyNotifyBase {

        /// <summary>
        /// Set to true by the PropertyChanged handler and reset to false only at the end of
        /// LoadTheme or through the Changed setter. FillTheme leaves it untouched, so writing a
        /// theme out does not mark the palette as unchanged.
        /// </summary>
        private Boolean _changed = false;

        /// <summary>
        /// The handler is attached here so that every property change, including those made by
        /// LoadTheme, passes through GARVATROColors_PropertyChanged.
        /// </summary>
        public GARVATROColors() {
            PropertyChanged += GARVATROColors_PropertyChanged;
        }

        /// <summary>
        /// The setter only assigns the flag and raises no notification, so bindings to Changed are
        /// not told when it flips.
        /// </summary>
        public Boolean Changed {
            get 
            { 
                return _changed; 
            }
            set 
            { 
                _changed = value; 
            }
        }
        /// <summary>
        /// Walks every public property of the class, not just the Color ones, and assigns a value
        /// only where the theme has a key with the same name. Properties missing from the theme
        /// keep their current values, so a partial theme overlays the existing palette instead of
        /// resetting it.
        /// </summary>
        public void LoadTheme(GARVATROColorTheme theme) {
            foreach (PropertyInfo p in typeof(GARVATROColors).GetProperties()) {
                if (theme.Colors.ContainsKey(p.Name)) {
                    // SetValue goes through the property setter, so each applied color raises its
                    // own notification. BackgroundColor and WindowColor stay silent when the value
                    // is equal to the current one.
                    p.SetValue(this, theme.Colors[p.Name]);
                }
            }
            // This must come after the loop, because each setter call above reaches the handler
            // and sets the flag to true. Without this line, loading a theme would always leave the
            // palette marked as changed.
            _changed = false;
        }

        /// <summary>
        /// The dictionary is cleared first, so keys left over from a previous theme do not survive.
        /// Only Color-typed properties are copied, which leaves BackgroundImage, BackgroundBrush,
        /// CurrentColorTheme and Changed out of the theme. The method fills theme.Colors in place
        /// and never assigns a new object to theme.
        /// </summary>
        public void FillTheme(ref GARVATROColorTheme theme) {
            theme.Colors.Clear();
            foreach (PropertyInfo p in typeof(GARVATROColors).GetProperties()) {
                if (p.PropertyType == typeof(Color)) {
                    Color c = (Color)p.GetValue(this);
                    theme.Colors[p.Name] = c;
                }
            }
        }

        /// <summary>
        /// The name check stops recursion. Raising CurrentColorTheme re-enters this handler, and
        /// without the guard it would raise itself again indefinitely. Notifications for
        /// BackgroundImage and BackgroundBrush also land here, so ShowBackgroundImage sets Changed
        /// even though no Color value moved.
        /// </summary>
        private void GARVATROColors_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName != "CurrentColorTheme") {
                OnPropertyChanged("CurrentColorTheme");
                _changed = true;
            }
        }

        /// <summary>
        /// Removing before adding lets the same key be replaced, because ResourceDictionary.Add
        /// rejects a key that is already present. Elements that reference the key through
        /// DynamicResource then pick up the new entry.
        /// </summary>
        private void changeResource(String resKey, Color value) {
            Application.Current.Resources.Remove(resKey);
            Application.Current.Resources.Add(resKey, value);
        }

        /// <summary>
        /// Freezing makes the brush immutable, so WPF can share it across threads and skip change
        /// tracking. The brush replaces the old entry under the same key, just as in
        /// changeResource.
        /// </summary>
        private void changeSolidColorBrush(String resKey, Color value) {
            Application.Current.Resources.Remove(resKey);
            SolidColorBrush brush = new SolidColorBrush(value);
            brush.Freeze();
            Application.Current.Resources.Add(resKey, brush);
        }

        #region Color Variables and Properties

        // Text Colors
        private Color _normalTextColor = Colors.Black;
        /// <summary>
        /// This setter, like most setters below, notifies even when the new value equals the old
        /// one. Only BackgroundColor and WindowColor compare first.
        /// </summary>
        public Color NormalTextColor {
            get {
                return _normalTextColor;
            }
            set {
                _normalTextColor = value;
                OnPropertyChanged("NormalTextColor");
            }
        }

        private Color _lightTextColor = Colors.White;
        public Color LightTextColor {
            get {
                return _lightTextColor;
            }
            set {
                _lightTextColor = value;
                OnPropertyChanged("LightTextColor");
            }
        }


        private Color _selectedTextColor = Colors.White;
        public Color SelectedTextColor {
            get {
                return _selectedTextColor;
            }
            set {
                _selectedTextColor = value;
                OnPropertyChanged("SelectedTextColor");
            }
        }

        private Color _warningTextColor = Colors.Red;
        public Color WarningTextColor {
            get {
                return _warningTextColor;
            }
            set {
                _warningTextColor = value;
                OnPropertyChanged("WarningTextColor");
            }
        }

        // Window Colors
        private Color _normalBorderColor = Color.FromArgb(255, 0, 158, 224);
        public Color NormalBorderColor {
            get {
                return _normalBorderColor;
            }
            set {
                _normalBorderColor = value;
                OnPropertyChanged("NormalBorderColor");
            }
        }

        /// <summary>
        /// Color.FromArgb takes alpha first, so 238 out of 255 leaves this default slightly
        /// translucent, unlike the fully opaque 255 defaults around it.
        /// </summary>
        private Color _buttonGlowColor = Color.FromArgb(238, 0, 105, 149);
        public Color ButtonGlowColor {
            get {
                return _buttonGlowColor;
            }
            set {
                _buttonGlowColor = value;
                OnPropertyChanged("ButtonGlowColor");
            }
        }

        private Color _hoverButtonColor1 = Color.FromArgb(255, 0, 158, 224);
        public Color HoverButtonColor1 {
            get {
                return _hoverButtonColor1;
            }
            set {
                _hoverButtonColor1 = value;
                OnPropertyChanged("HoverButtonColor1");
            }
        }

        private Color _hoverButtonColor2 = Color.FromArgb(255, 0, 130, 184);
        public Color HoverButtonColor2 {
            get {
                return _hoverButtonColor2;
            }
            set {
                _hoverButtonColor2 = value;
                OnPropertyChanged("HoverButtonColor2");
            }
        }

        private Color _backgroundColor = Colors.Black;
        public Color BackgroundColor {
            get {
                return _backgroundColor;
            }
            set {
                // The equality check suppresses redundant notifications. BackgroundBrush is
                // re-raised only when the brush actually depends on this color, meaning the image
                // path is empty or image display is switched off. With the default image shown, a
                // color change raises BackgroundColor alone.
                if (_backgroundColor != value) {
                    _backgroundColor = value;
                    OnPropertyChanged("BackgroundColor");
                    if (String.IsNullOrEmpty(BackgroundImage) || !showBackgroundImage) {
                        OnPropertyChanged("BackgroundBrush");
                    }
                }
            }
        }

        /// <summary>
        /// This default points at an image inside the GARVATRORes assembly. If that assembly or file is
        /// missing, the background silently becomes the solid BackgroundColor.
        /// </summary>
        private String _backgroundImage = "pack://application:,,,/GARVATRORes;component/res/stars2.png";
        /// <summary>
        /// Has no equality check, so every assignment re-raises both BackgroundImage and
        /// BackgroundBrush and rebuilds the brush for any binding that reads it.
        /// </summary>
        public String BackgroundImage {
            get {
                return _backgroundImage;
            }
            set {
                _backgroundImage = value;
                OnPropertyChanged("BackgroundImage");
                OnPropertyChanged("BackgroundBrush");
            }
        }

        /// <summary>
        /// Builds a new brush on every read, with nothing cached. An image is tried only when a
        /// path is set and display is enabled. Any exception from the URI, the decoder or the
        /// single-frame check is swallowed, and the solid color brush is returned instead. For
        /// example, a relative path such as "stars2.png" fails to parse under UriKind.Absolute and
        /// falls through to the solid color.
        /// </summary>
        public Brush BackgroundBrush {
            get {
                if (!String.IsNullOrEmpty(_backgroundImage) && showBackgroundImage) {
                    try {
                        var uri = new Uri(_backgroundImage, UriKind.Absolute);
                        var decoder = BitmapDecoder.Create(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
                        // Single() throws when the decoded image has zero frames or more than one,
                        // so a multi-frame file also ends in the solid-color fallback.
                        var bmp = new WriteableBitmap(decoder.Frames.Single());
                        // The image is wrapped in a VisualBrush so that it can tile. With absolute
                        // units, each tile covers 2560 by 1440 device-independent pixels, anchored
                        // top-left. On a surface 3000 units wide, a second tile starts at x =
                        // 2560. UniformToFill scales the image to cover each tile and may crop it.
                        return new VisualBrush(new Image() { Source = bmp })
                        {
                            TileMode = TileMode.Tile,
                            Stretch = Stretch.UniformToFill,
                            AlignmentX = AlignmentX.Left,
                            AlignmentY = AlignmentY.Top,
                            Viewport = new Rect(new Size(2560, 1440)),
                            ViewportUnits = BrushMappingMode.Absolute
                        };
                    }
                    catch (Exception) {}
                }
                // This is also the path taken when loading the image failed. The brush is created
                // unfrozen on each read.
                return new SolidColorBrush(_backgroundColor);
            }
        }

        /// <summary>
        /// Starts as true, so the default image is shown until ShowBackgroundImage(false) is
        /// called. This flag is not a property, so it is not part of any theme.
        /// </summary>
        private Boolean showBackgroundImage = true;
        /// <summary>
        /// Raises only BackgroundBrush, so bindings rebuild the brush through the getter above.
        /// Through the handler, this also sets Changed.
        /// </summary>
        public void ShowBackgroundImage(Boolean show) {
            showBackgroundImage = show;
            OnPropertyChanged("BackgroundBrush");
        }
        private Color _windowColor = Colors.Black;
        public Color WindowColor {
            get {
                return _windowColor;
            }
            set {
                // The same equality guard as BackgroundColor, so reassigning the current value
                // raises nothing and does not mark the palette as changed.
                if (_windowColor != value) {
                    _windowColor = value;
                    OnPropertyChanged("WindowColor");
                }
            }
        }
        private Color _ControlBackgroundColor = Colors.White;
        public Color ControlBackgroundColor {
            get {
                return _ControlBackgroundColor;
            }
            set {
                _ControlBackgroundColor = value;
                OnPropertyChanged("ControlBackgroundColor");
            }
        }

        private Color _borderLightColor = Color.FromArgb(255, 0, 158, 224);
        public Color BorderLightColor {
            get {
                return _borderLightColor;
            }
            set {
                _borderLightColor = value;
                OnPropertyChanged("BorderLightColor");
            }
        }

        private Color _borderMediumColor = Color.FromArgb(255, 0, 136, 253);
        public Color BorderMediumColor {
            get {
                return _borderMediumColor;
            }
            set {
                _borderMediumColor = value;
                OnPropertyChanged("BorderMediumColor");
            }
        }

        private Color _borderDarkColor = Color.FromArgb(255, 0, 0, 64);
        public Color BorderDarkColor {
            get {
                return _borderDarkColor;
            }
            set {
                _borderDarkColor = value;
                OnPropertyChanged("BorderDarkColor");
            }
        }

        /// <summary>
        /// These three fields back ControlLightColor, ControlMediumColor and ControlDarkColor,
        /// whose properties are declared further down. Their defaults match
        /// DisabledControlLightColor and DisabledControlDarkColor, but they are separate fields, so
        /// changing one does not affect the other.
        /// </summary>
        private Color _ControlLightColor = Color.FromArgb(255, 51, 51, 51);
        private Color _ControlMediumColor = Color.FromArgb(255, 37, 37, 37);
        private Color _ControlDarkColor = Color.FromArgb(255, 25, 25, 25);

        /// <summary>
        /// The mouse-over defaults match the pressed defaults below, value for value. Each is
        /// stored separately, so a theme can give them different values.
        /// </summary>
        private Color _ControlMouseOverLightColor = Color.FromArgb(255, 73, 210, 253);
        public Color ControlMouseOverLightColor {
            get {
                return _ControlMouseOverLightColor;
            }
            set {
                _ControlMouseOverLightColor = value;
                OnPropertyChanged("ControlMouseOverLightColor");
            }
        }

        private Color _ControlMouseOverMediumColor = Color.FromArgb(255, 2, 193, 251);
        public Color ControlMouseOverMediumColor {
            get {
                return _ControlMouseOverMediumColor;
            }
            set {
                _ControlMouseOverMediumColor = value;
                OnPropertyChanged("ControlMouseOverMediumColor");
            }
        }

        private Color _ControlMouseOverDarkColor = Color.FromArgb(255, 0, 136, 253);
        public Color ControlMouseOverDarkColor {
            get {
                return _ControlMouseOverDarkColor;
            }
            set {
                _ControlMouseOverDarkColor = value;
                OnPropertyChanged("ControlMouseOverDarkColor");
            }
        }

        private Color _ControlPressedLightColor = Color.FromArgb(255, 73, 210, 253);
        public Color ControlPressedLightColor {
            get {
                return _ControlPressedLightColor;
            }
            set {
                _ControlPressedLightColor = value;
                OnPropertyChanged("ControlPressedLightColor");
            }
        }

        private Color _ControlPressedMediumColor = Color.FromArgb(255, 2, 193, 251);
        public Color ControlPressedMediumColor {
            get {
                return _ControlPressedMediumColor;
            }
            set {
                _ControlPressedMediumColor = value;
                OnPropertyChanged("ControlPressedMediumColor");
            }
        }

        private Color _ControlPressedDarkColor = Color.FromArgb(255, 0, 136, 253);
        public Color ControlPressedDarkColor {
            get {
                return _ControlPressedDarkColor;
            }
            set {
                _ControlPressedDarkColor = value;
                OnPropertyChanged("ControlPressedDarkColor");
            }
        }

        private Color _ControlSelectedFillColor = Color.FromArgb(255, 0, 177, 231);
        public Color ControlSelectedFillColor {
            get {
                return _ControlSelectedFillColor;
            }
            set {
                _ControlSelectedFillColor = value;
                OnPropertyChanged("ControlSelectedFillColor");
            }
        }

        private Color _ControlSelectedBorderFillLightColor = Color.FromArgb(255, 181, 221, 231);
        public Color ControlSelectedBorderFillLightColor {
            get {
                return _ControlSelectedBorderFillLightColor;
            }
            set {
                _ControlSelectedBorderFillLightColor = value;
                OnPropertyChanged("ControlSelectedBorderFillLightColor");
            }
        }

        private Color _ControlSelectedBorderFillMediumColor = Color.FromArgb(255, 144, 204, 219);
        public Color ControlSelectedBorderFillMediumColor {
            get {
                return _ControlSelectedBorderFillMediumColor;
            }
            set {
                _ControlSelectedBorderFillMediumColor = value;
                OnPropertyChanged("ControlSelectedBorderFillMediumColor");
            }
        }

        private Color _DropIndicatorFillColor = Color.FromArgb(255, 109, 189, 209);
        public Color DropIndicatorFillColor {
            get {
                return _DropIndicatorFillColor;
            }
            set {
                _DropIndicatorFillColor = value;
                OnPropertyChanged("DropIndicatorFillColor");
            }
        }

        private Color _DisabledControlLightColor = Color.FromArgb(255, 51, 51, 51);
        public Color DisabledControlLightColor {
            get {
                return _DisabledControlLightColor;
            }
            set {
                _DisabledControlLightColor = value;
                OnPropertyChanged("DisabledControlLightColor");
            }
        }

        private Color _DisabledControlDarkColor = Color.FromArgb(255, 25, 25, 25);
        public Color DisabledControlDarkColor {
            get {
                return _DisabledControlDarkColor;
            }
            set {
                _DisabledControlDarkColor = value;
                OnPropertyChanged("DisabledControlDarkColor");
            }
        }

        private Color _DisabledForegroundColor = Color.FromArgb(255, 92, 92, 92);
        public Color DisabledForegroundColor {
            get {
                return _DisabledForegroundColor;
            }
            set {
                _DisabledForegroundColor = value;
                OnPropertyChanged("DisabledForegroundColor");
            }
        }

        private Color _DisabledForegroundLightColor = Color.FromArgb(255, 204, 204, 204);
        public Color DisabledForegroundLightColor {
            get {
                return _DisabledForegroundLightColor;
            }
            set {
                _DisabledForegroundLightColor = value;
                OnPropertyChanged("DisabledForegroundLightColor");
            }
        }

        private Color _ControlSelectedUnfocusedColor = Color.FromArgb(255, 0, 134, 175);
        public Color ControlSelectedUnfocusedColor {
            get {
                return _ControlSelectedUnfocusedColor;
            }
            set {
                _ControlSelectedUnfocusedColor = value;
                OnPropertyChanged("ControlSelectedUnfocusedColor");
            }
        }

        /// <summary>
        /// Exposes _ControlLightColor. Like every public Color property, its name is the key used
        /// by LoadTheme, FillTheme and CurrentColorTheme, so renaming it breaks stored themes.
        /// </summary>
        public Color ControlLightColor {
            get {
                return _ControlLightColor;
            }
            set {
                _ControlLightColor = value;
                OnPropertyChanged("ControlLightColor");
            }
        }

        public Color ControlMediumColor {
            get {
                return _ControlMediumColor;
            }
            set {
                _ControlMediumColor = value;
                OnPropertyChanged("ControlMediumColor");
            }
        }

        public Color ControlDarkColor {
            get {
                return _ControlDarkColor;
            }
            set {
                _ControlDarkColor = value;
                OnPropertyChanged("ControlDarkColor");
            }
        }

        private Color _GlyphColor = Colors.White;
        public Color GlyphColor {
            get {
                return _GlyphColor;
            }
            set {
                _GlyphColor = value;
                OnPropertyChanged("GlyphColor");
            }
        }

        private Color _GlyphMouseOver = Color.FromArgb(255, 0, 136, 253);
        public Color GlyphMouseOver {
            get {
                return _GlyphMouseOver;
            }
            set {
                _GlyphMouseOver = value;
                OnPropertyChanged("GlyphMouseOver");
            }
        }

        private Color _PressedBorderLightColor = Color.FromArgb(255, 43, 43, 43);
        public Color PressedBorderLightColor {
            get {
                return _PressedBorderLightColor;
            }
            set {
                _PressedBorderLightColor = value;
                OnPropertyChanged("PressedBorderLightColor");
            }
        }
        private Color _PressedBorderDarkColor = Colors.Black;
        public Color PressedBorderDarkColor {
            get {
                return _PressedBorderDarkColor;
            }
            set {
                _PressedBorderDarkColor = value;
                OnPropertyChanged("PressedBorderDarkColor");
            }
        }

        private Color _DisabledBorderLightColor = Color.FromArgb(255, 60, 60, 60);
        public Color DisabledBorderLightColor {
            get {
                return _DisabledBorderLightColor;
            }
            set {
                _DisabledBorderLightColor = value;
                OnPropertyChanged("DisabledBorderLightColor");
            }
        }

        private Color _DisabledBorderDarkColor = Colors.Black;
        public Color DisabledBorderDarkColor {
            get {
                return _DisabledBorderDarkColor;
            }
            set {
                _DisabledBorderDarkColor = value;
                OnPropertyChanged("DisabledBorderDarkColor");
            }
        }

        private Color _ModalDialogBackground = Colors.Black;
        public Color ModalDialogBackground {
            get {
                return _ModalDialogBackground;
            }
            set {
                _ModalDialogBackground = value;
                OnPropertyChanged("ModalDialogBackground");
            }
        }

        private Color _ModalDialogBorderColor = Colors.White;
        public Color ModalDialogBorderColor {
            get {
                return _ModalDialogBorderColor;
            }
            set {
                _ModalDialogBorderColor = value;
                OnPropertyChanged("ModalDialogBorderColor");
            }
        }

        private Color _ModalDialogCaptionBackground = Colors.White;
        public Color ModalDialogCaptionBackground {
            get {
                return _ModalDialogCaptionBackground;
            }
            set {
                _ModalDialogCaptionBackground = value;
                OnPropertyChanged("ModalDialogCaptionBackground");
            }
        }

        private Color _ModalDialogCaptionForeground = Colors.Black;
        public Color ModalDialogCaptionForeground {
            get {
                return _ModalDialogCaptionForeground;
            }
            set {
                _ModalDialogCaptionForeground = value;
                OnPropertyChanged("ModalDialogCaptionForeground");
            }
        }
        private Color _ModalDialogForeground = Colors.White;
        public Color ModalDialogForeground {
            get {
                return _ModalDialogForeground;
            }
            set {
                _ModalDialogForeground = value;
                OnPropertyChanged("ModalDialogForeground");
            }
        }

        /// <summary>
        /// Rebuilt on every read from the current Color properties. Nothing stores it, and it is
        /// refreshed in bindings because the handler raises this name after every other change. The
        /// order of the lines follows what GetProperties returns, and that order is not guaranteed.
        /// </summary>
        public String CurrentColorTheme {
            get {
                String curTheme = "";
                foreach (PropertyInfo p in typeof(GARVATROColors).GetProperties()) {
                    if (p.PropertyType == typeof(System.Windows.Media.Color)) {
                        var c = (Color)p.GetValue(this);

                        // Each line is a C# assignment with the bytes in A, R, G, B order as
                        // two-digit hex. For example, the default NormalBorderColor (255, 0, 158,
                        // 224) becomes res.Colors["NormalBorderColor"] =
                        // Color.FromArgb(0xFF,0x00,0x9E,0xE0); followed by CR LF.
                        curTheme += "res.Colors[\"" + p.Name + "\"] = Color.FromArgb(" + String.Format("0x{0:X2},0x{1:X2},0x{2:X2},0x{3:X2}", c.A, c.R, c.G, c.B) + ");\r\n";
                    }
                }
                return curTheme;
            }
        }

        #endregion

    }
}
