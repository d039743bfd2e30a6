/*
 * Holds a named set of WPF colors keyed by string and converts it to and from the database Theme
 * record. FromDBTheme copies a stored theme's ID, name and colors into a new instance backed by a
 * dictionary. ToDBTheme goes the other way: for a positive ID it reloads the stored record and
 * merges colors into it by name, and otherwise it builds a fresh record. Three factory methods
 * build fixed palettes over the same key set, differing mainly in accent colors and in the IDs 0,
 * -1 and -2 they carry. The Colors dictionary is created once in the constructor and is the only
 * place colors are kept; callers edit it in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using PELLERIX.Common;
using GARVATRO.Database;

namespace GARVATRO
{
    /// <summary>
    /// A class to save GARVATRO color theme.
    /// </summary>
   public class GARVATROColorTheme
   {
       /// <summary>
       /// Not checked anywhere in this class, so it stays null until Name is set and may hold an
       /// empty string.
       /// </summary>
       string _name;
       /// <summary>
       /// ToDBTheme treats a positive value as the key of a stored theme, and treats 0 and negative
       /// values as not stored.
       /// </summary>
       long _id;
       /// <summary>
       /// Keys are color names compared with the dictionary's default comparer, which is
       /// case-sensitive and ordinal. Values are WPF colors including alpha.
       /// </summary>
       Dictionary<string, Color> _colors;

       /// <summary>
       /// Creates an instance of GARVATROColorTheme.
       /// </summary>
       public GARVATROColorTheme()
       {
           // Created here and never replaced, since Colors has no setter. The factory methods'
           // collection initializers add their entries into this same instance.
           _colors = new Dictionary<string, Color>();
       }

       /// <summary>
       /// Gets or sets the Name of this GARVATROColorTheme.
       /// </summary>
       public string Name
       {
           get { return _name; }
           // Stored as given with no check for null or empty, and ToDBTheme copies it to the
           // record unchanged.
           set { _name = value; }
       }

       /// <summary>
       /// Gets or sets the ID of GARVATROColorTheme.
       /// </summary>
       public long ID
       {
           get { return _id; }
           // The value chosen here decides ToDBTheme's branch: setting 7 makes it load stored
           // theme 7, while 0 or -5 makes it build a new record.
           set { _id = value; }
       }

       /// <summary>
       /// Converts the Theme object to GARVATROColorTheme.
       /// </summary>
       /// <param name="t">Theme object for converison.</param>
       /// <returns>GARVATROColorTheme containing the data.</returns>
       public static GARVATROColorTheme FromDBTheme(Theme t)
       {
           // Starts with the constructor's empty dictionary, so the result holds only the stored
           // colors and no built-in defaults are filled in.
           GARVATROColorTheme res = new GARVATROColorTheme();

           // Copied unchanged, so a stored theme with a positive ID maps back to the same record
           // when passed through ToDBTheme.
           res.ID = t.ID;
           res.Name = t.Name;
           // A null t fails at t.ID above, before any colors are read.
           foreach (ThemeColor tc in t.Colors)
           {
               // Uses indexer assignment rather than Add, so if the stored theme lists a name
               // twice the later color silently wins instead of throwing. A null name would still
               // make the dictionary throw.
               res.Colors[tc.Name] = Helper.UInt32ToColor(tc.Color);
           }

           return res;
       }

       /// <summary>
       /// Converts the GARVATROColorTheme object to Theme object.
       /// </summary>
       /// <param name="t">GARVATROColorTheme object for converison.</param>
       /// <returns>The Theme object.</returns>
       public static Theme ToDBTheme(GARVATROColorTheme t)
       {
           // Always replaced by one of the two branches below before it is used.
           Theme res=null;

           // 1. Load original theme from Database if available, so keep all settings.
           if (t.ID > 0)
           {
               // Reloads the stored record so that fields this class does not carry survive the
               // merge. This is a fresh fetch even when t itself came from FromDBTheme.
               res = DB.Instance.getTheme(t.ID);
           }
           else
           {
               // Reached for ID 0 and every negative ID, which covers each built-in palette:
               // GetDefaultTheme (0), GetPinkTheme (-1) and GetRedTheme (-2) all end up here.
               res = new Theme();
               // A fixed version for newly created records only; in the loaded branch the stored
               // record keeps whatever version it already has.
               res.Version = 3;
               // New records always leave with ID -1 whatever t.ID was; for example the red
               // theme's -2 is not carried over.
               res.ID = -1;
           }

           // 2. Fill name not depending on the ID
           res.Name = t.Name;

           // 3. Transfer GARVATROColorTheme.Colors to Database theme
           foreach (KeyValuePair<string, Color> entry in t.Colors)
           {
               // Reset for each dictionary entry. The inner loop is a linear search, so merging n
               // dictionary colors into m stored colors costs about n times m comparisons.
               bool found = false;
               foreach (ThemeColor tc in res.Colors)
               {
                   // An ordinal, case-sensitive match: "GlyphColor" and "glyphcolor" count as
                   // different names, so the second would be appended as a separate color.
                   if (tc.Name == entry.Key)
                   {
                       found = true;
                       // Updates the matching entry already held in res.Colors in place, so no new
                       // element is added for it.
                       tc.Color = Helper.ColorToUInt32(entry.Value);
                       // Stops at the first match, so if the stored record lists a name twice only
                       // the earlier entry gets the new color.
                       break;
                   }
               }

               // We did not find this element, so we add it
               if (!found)
               {
                   // Only unmatched names reach here. Colors in res that are absent from t.Colors
                   // are neither removed nor changed, so deleting a key from the dictionary does
                   // not delete it from a loaded record.
                   ThemeColor tc = new ThemeColor();
                   tc.Name = entry.Key;
                   tc.Color = Helper.ColorToUInt32(entry.Value);
                   res.Colors.Add(tc);
               }
           }

           // Nothing in this method writes to the database; the returned record only holds the
           // result of the merge.
           return res;
       }

       /// <summary>
       /// Gets the Colors assigned in this theme.
       /// </summary>
       public Dictionary<string, Color> Colors
       {
           // Get-only, so callers change colors by editing this dictionary, e.g.
           // theme.Colors["NormalBorderColor"] = c, rather than assigning a new one.
           get { return _colors; }
       }

       /// <summary>
       /// Builds the pink palette with ID -1. It uses the same keys as GetDefaultTheme, and its
       /// neutral greys, black backgrounds and text colors are the same. The border, hover,
       /// pressed, selected and glyph-hover entries use magenta shades instead.
       /// </summary>
       public static GARVATROColorTheme GetPinkTheme()
       {            
            // Colors = { ... } is a collection initializer: it calls Add on the dictionary made by
            // the constructor, so a repeated key here would throw ArgumentException when the
            // method runs. In every built-in palette ButtonGlowColor is the only entry with alpha
            // below 255 (189 here), since FromArgb takes alpha first.
            return new GARVATROColorTheme()
            {
                Name = "GARVATRO Pink",
                ID = -1,
                Colors =
                {
                    { "LightTextColor", Color.FromArgb(255, 255, 255, 255) },
                    { "ModalDialogForeground", Color.FromArgb(255, 255, 255, 255) },
                    { "ControlLightColor", Color.FromArgb(255, 51, 51, 51) },
                    { "ControlDarkColor", Color.FromArgb(255, 25, 25, 25) },
                    { "GlyphColor", Color.FromArgb(255, 255, 255, 255) },
                    { "DisabledBorderDarkColor", Color.FromArgb(255, 0, 0, 0) },
                    { "DisabledControlDarkColor", Color.FromArgb(255, 25, 25, 25) },
                    { "BorderLightColor", Color.FromArgb(255, 231, 0, 251) },
                    { "BackgroundColor", Color.FromArgb(255, 0, 0, 0) },
                    { "WindowColor", Color.FromArgb(255, 0, 0, 0) },
                    { "ControlBackgroundColor", Color.FromArgb(255, 255, 255, 255) },
                    { "NormalTextColor", Color.FromArgb(255, 0, 0, 0) },
                    { "SelectedTextColor", Color.FromArgb(255, 255, 255, 255) },
                    { "WarningTextColor", Color.FromArgb(255, 255, 0, 0) },
                    { "NormalBorderColor", Color.FromArgb(255, 247, 0, 251) },
                    { "ButtonGlowColor", Color.FromArgb(189, 244, 32, 247) },
                    { "HoverButtonColor1", Color.FromArgb(255, 247, 0, 251) },
                    { "HoverButtonColor2", Color.FromArgb(255, 210, 0, 220) },
                    { "BorderMediumColor", Color.FromArgb(255, 168, 0, 183) },
                    { "BorderDarkColor", Color.FromArgb(255, 87, 0, 96) },
                    { "ControlMediumColor", Color.FromArgb(255, 37, 37, 37) },
                    { "ControlMouseOverLightColor", Color.FromArgb(255, 248, 31, 251) },
                    { "ControlMouseOverMediumColor", Color.FromArgb(255, 247, 0, 251) },
                    { "ControlMouseOverDarkColor", Color.FromArgb(255, 210, 0, 220) },
                    { "ControlPressedLightColor", Color.FromArgb(255, 248, 31, 251) },
                    { "ControlPressedMediumColor", Color.FromArgb(255, 247, 0, 251) },
                    { "ControlPressedDarkColor", Color.FromArgb(255, 210, 0, 220) },
                    { "ControlSelectedFillColor", Color.FromArgb(255, 247, 0, 251) },
                    { "ControlSelectedBorderFillLightColor", Color.FromArgb(255, 245, 142, 247) },
                    { "ControlSelectedBorderFillMediumColor", Color.FromArgb(255, 243, 101, 245) },
                    { "ControlSelectedUnfocusedColor", Color.FromArgb(255, 192, 109, 206) },
                    { "DropIndicatorFillColor", Color.FromArgb(255, 245, 81, 247) },
                    { "DisabledControlLightColor", Color.FromArgb(255, 51, 51, 51) },
                    { "DisabledForegroundColor", Color.FromArgb(255, 92, 92, 92) },
                    { "DisabledForegroundLightColor", Color.FromArgb(255, 204, 204, 204) },
                    { "GlyphMouseOver", Color.FromArgb(255, 247, 0, 251) },
                    { "PressedBorderLightColor", Color.FromArgb(255, 43, 43, 43) },
                    { "PressedBorderDarkColor", Color.FromArgb(255, 0, 0, 0) },
                    { "DisabledBorderLightColor", Color.FromArgb(255, 60, 60, 60) },
                    { "ModalDialogBackground", Color.FromArgb(255, 0, 0, 0) },
                    { "ModalDialogBorderColor", Color.FromArgb(255, 255, 255, 255) },
                    { "ModalDialogCaptionBackground", Color.FromArgb(255, 255, 255, 255) },
                    { "ModalDialogCaptionForeground", Color.FromArgb(255, 0, 0, 0) }
                }
            };
       }

       /// <summary>
       /// Gets the colors assigned for default theme.
       /// </summary>
       /// <returns>Default GARVATROColorTheme</returns>
       public static GARVATROColorTheme GetDefaultTheme()
       {
           // Blue accent palette with ID 0. Each call returns a new instance with its own
           // dictionary, so a caller can edit the result without affecting later calls.
           return new GARVATROColorTheme()
           {
               Name = "GARVATRO Default",
               ID=0,
               Colors =
                {
                    { "LightTextColor", Color.FromArgb(255, 255, 255, 255) },
                    { "ModalDialogForeground", Color.FromArgb(255, 255, 255, 255) },
                    { "ControlLightColor", Color.FromArgb(255, 51, 51, 51) },
                    { "ControlDarkColor", Color.FromArgb(255, 25, 25, 25) },
                    { "GlyphColor", Color.FromArgb(255, 255, 255, 255) },
                    { "DisabledBorderDarkColor", Color.FromArgb(255, 0, 0, 0) },
                    { "DisabledControlDarkColor", Color.FromArgb(255, 25, 25, 25) },
                    { "BorderLightColor", Color.FromArgb(255, 0, 158, 224) },
                    { "BackgroundColor", Color.FromArgb(255, 0, 0, 0) },
                    { "WindowColor", Color.FromArgb(255, 0, 0, 0) },
                    { "ControlBackgroundColor", Color.FromArgb(255, 255, 255, 255) },
                    { "NormalTextColor", Color.FromArgb(255, 0, 0, 0) },
                    { "SelectedTextColor", Color.FromArgb(255, 255, 255, 255) },
                    { "WarningTextColor", Color.FromArgb(255, 255, 0, 0) },
                    { "NormalBorderColor", Color.FromArgb(255, 0, 158, 224) },
                    { "ButtonGlowColor", Color.FromArgb(238, 0, 105, 149) },
                    { "HoverButtonColor1", Color.FromArgb(255, 0, 158, 224) },
                    { "HoverButtonColor2", Color.FromArgb(255, 0, 130, 184) },
                    { "BorderMediumColor", Color.FromArgb(255, 0, 136, 253) },
                    { "BorderDarkColor", Color.FromArgb(255, 0, 0, 64) },
                    { "ControlMediumColor", Color.FromArgb(255, 37, 37, 37) },
                    { "ControlMouseOverLightColor", Color.FromArgb(255, 73, 210, 253) },
                    { "ControlMouseOverMediumColor", Color.FromArgb(255, 2, 193, 251) },
                    { "ControlMouseOverDarkColor", Color.FromArgb(255, 0, 136, 253) },
                    { "ControlPressedLightColor", Color.FromArgb(255, 73, 210, 253) },
                    { "ControlPressedMediumColor", Color.FromArgb(255, 2, 193, 251) },
                    { "ControlPressedDarkColor", Color.FromArgb(255, 0, 136, 253) },
                    { "ControlSelectedFillColor", Color.FromArgb(255, 0, 177, 231) },
                    { "ControlSelectedBorderFillLightColor", Color.FromArgb(255, 181, 221, 231) },
                    { "ControlSelectedBorderFillMediumColor", Color.FromArgb(255, 144, 204, 219) },
                    { "ControlSelectedUnfocusedColor", Color.FromArgb(255, 0, 134, 175) },
                    { "DropIndicatorFillColor", Color.FromArgb(255, 109, 189, 209) },
                    { "DisabledControlLightColor", Color.FromArgb(255, 51, 51, 51) },
                    { "DisabledForegroundColor", Color.FromArgb(255, 92, 92, 92) },
                    { "DisabledForegroundLightColor", Color.FromArgb(255, 204, 204, 204) },
                    { "GlyphMouseOver", Color.FromArgb(255, 0, 136, 253) },
                    { "PressedBorderLightColor", Color.FromArgb(255, 43, 43, 43) },
                    { "PressedBorderDarkColor", Color.FromArgb(255, 0, 0, 0) },
                    { "DisabledBorderLightColor", Color.FromArgb(255, 60, 60, 60) },
                    { "ModalDialogBackground", Color.FromArgb(255, 0, 0, 0) },
                    { "ModalDialogBorderColor", Color.FromArgb(255, 255, 255, 255) },
                    { "ModalDialogCaptionBackground", Color.FromArgb(255, 255, 255, 255) },
                    { "ModalDialogCaptionForeground", Color.FromArgb(255, 0, 0, 0) }
                }
           };
       }

       /// <summary>
       /// Gets the colors assigned for red theme.
       /// </summary>
       /// <returns>Red GARVATROColorTheme</returns>
       public static GARVATROColorTheme GetRedTheme()
       {
           // Red palette with ID -2. Unlike the other two, its ModalDialogCaptionBackground is red
           // (189, 1, 52) with a white caption foreground, instead of white with black. Its
           // ButtonGlowColor uses alpha 238, like the default palette.
           return new GARVATROColorTheme()
           {
               Name = "GARVATRO Red",
               ID = -2,
               Colors =
                {
                    { "LightTextColor", Color.FromArgb(255, 255, 255, 255) },
                    { "ModalDialogForeground", Color.FromArgb(255, 255, 255, 255) },
                    { "ControlLightColor", Color.FromArgb(255, 51, 51, 51) },
                    { "ControlDarkColor", Color.FromArgb(255, 25, 25, 25) },
                    { "GlyphColor", Color.FromArgb(255, 255, 255, 255) },
                    { "DisabledBorderDarkColor", Color.FromArgb(255, 0, 0, 0) },
                    { "DisabledControlDarkColor", Color.FromArgb(255, 25, 25, 25) },
                    { "BorderLightColor", Color.FromArgb(255, 252, 0, 68) },
                    { "BackgroundColor", Color.FromArgb(255, 0, 0, 0) },
                    { "WindowColor", Color.FromArgb(255, 0, 0, 0) },
                    { "ControlBackgroundColor", Color.FromArgb(255, 255, 255, 255) },
                    { "NormalTextColor", Color.FromArgb(255, 0, 0, 0) },
                    { "SelectedTextColor", Color.FromArgb(255, 255, 255, 255) },
                    { "WarningTextColor", Color.FromArgb(255, 255, 0, 0) },
                    { "NormalBorderColor", Color.FromArgb(255, 189, 1, 52) },
                    { "ButtonGlowColor", Color.FromArgb(238, 189, 1, 52) },
                    { "HoverButtonColor1", Color.FromArgb(255, 201, 4, 58) },
                    { "HoverButtonColor2", Color.FromArgb(255, 252, 0, 68) },
                    { "BorderMediumColor", Color.FromArgb(255, 201, 4, 58) },
                    { "BorderDarkColor", Color.FromArgb(255, 163, 3, 47) },
                    { "ControlMediumColor", Color.FromArgb(255, 37, 37, 37) },
                    { "ControlMouseOverLightColor", Color.FromArgb(255, 252, 0, 68) },
                    { "ControlMouseOverMediumColor", Color.FromArgb(255, 201, 4, 58) },
                    { "ControlMouseOverDarkColor", Color.FromArgb(255, 163, 3, 47) },
                    { "ControlPressedLightColor", Color.FromArgb(255, 252, 0, 68) },
                    { "ControlPressedMediumColor", Color.FromArgb(255, 201, 4, 58) },
                    { "ControlPressedDarkColor", Color.FromArgb(255, 163, 3, 47) },
                    { "ControlSelectedFillColor", Color.FromArgb(255, 252, 0, 68) },
                    { "ControlSelectedBorderFillLightColor", Color.FromArgb(255, 245, 68, 116) },
                    { "ControlSelectedBorderFillMediumColor", Color.FromArgb(255, 183, 53, 88) },
                    { "ControlSelectedUnfocusedColor", Color.FromArgb(255, 209, 19, 71) },
                    { "DropIndicatorFillColor", Color.FromArgb(255, 245, 68, 116) },
                    { "DisabledControlLightColor", Color.FromArgb(255, 51, 51, 51) },
                    { "DisabledForegroundColor", Color.FromArgb(255, 92, 92, 92) },
                    { "DisabledForegroundLightColor", Color.FromArgb(255, 204, 204, 204) },
                    { "GlyphMouseOver", Color.FromArgb(255, 252, 0, 68) },
                    { "PressedBorderLightColor", Color.FromArgb(255, 43, 43, 43) },
                    { "PressedBorderDarkColor", Color.FromArgb(255, 0, 0, 0) },
                    { "DisabledBorderLightColor", Color.FromArgb(255, 60, 60, 60) },
                    { "ModalDialogBackground", Color.FromArgb(255, 0, 0, 0) },
                    { "ModalDialogBorderColor", Color.FromArgb(255, 255, 255, 255) },
                    { "ModalDialogCaptionBackground", Color.FromArgb(255, 189, 1, 52) },
                    { "ModalDialogCaptionForeground", Color.FromArgb(255, 255, 255, 255) }
                }
           };
       }
    }
}
