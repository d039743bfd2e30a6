/*
 * Keeps the application's adjustable font sizes in one notifying object, alongside a modal
 * information overlay, a logo control and a fixed-size sphere geometry. Two scale factors drive
 * the sizes. Setting Factor or FullscreenFactor stores the factor in Config.Instance, announces
 * the dependent property names, and then pushes scaled values through the individual size setters.
 * Most size setters replace their entry in Application.Current.Resources with the new value, so
 * once a size has changed the resource dictionary and this object agree. The info overlay is shown
 * by showInfo, which runs a nested dispatcher frame until the close button, Escape or Enter clears
 * the frame's Continue flag, and then removes the overlay.
 */
using System;
using System.Collections.Generic;
using PELLERIX.Common;
using System.Web;
using System.Security.Principal;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using Microsoft.MapPoint.Geometry;
using System.Windows.Media.Animation;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using GARVATRO.DataModel;
using GARVATRO.OnlineClient;
using System.Windows.Threading;
using System.Windows.Input;

namespace GARVATRO
{
  //-----------------------------------------------------------------------------------------
  public class GARVATROFontSizes : PropertyNotifyBase
  {
    #region Factor property

    /// <summary>
    /// Base scale factor for the normal layout, where 1.0 means every derived size equals its
    /// initializer. The setter ignores an unchanged value, so assigning 1.0 at start touches
    /// neither Config nor the resources. That stays consistent because each derived field's
    /// initializer equals its multiplier times 1.0: 16, 35, 16, 14, 13, 25, 25, 16, 16 and 20.
    /// </summary>
    private double _factor = 1.0f;
    public double Factor
    {
      get
      {
        return this._factor;
      }
      set
      {
        // Exact comparison. Only a different value gets past it, so reassigning the current factor
        // stores nothing, raises nothing and recomputes nothing.
        if (this._factor != value)
        {
          this._factor = value;
          // The factor is written to Config.Instance on every real change. This includes changes
          // made through the four preset booleans, because they all route through this setter.
          Config.Instance.FontSizeFactor = this._factor;
          // The preset booleans and the ranking column widths have no backing fields and are
          // computed from _factor, so their names must be announced here by hand. Any new getter
          // derived from _factor needs its name added to this list.
          OnPropertyChanged("Factor");
          OnPropertyChanged("NormalSize");
          OnPropertyChanged("MediumSize");
          OnPropertyChanged("LargeSize");
          OnPropertyChanged("VeryLargeSize");
          OnPropertyChanged("RankingColumn1");
          OnPropertyChanged("RankingColumn2");
          OnPropertyChanged("RankingColumn3");

          // Each assignment below goes through that property's own setter, which notifies and
          // refreshes the matching application resource when the value differs. For example,
          // Factor 1.25 gives RankingFontSize 20, VideoFontSize 43.75, BarFontSize 17.5,
          // ChartFontSize 16.25 and UserStatusMenuFontSize 31.25. Sizes such as NormalFontSize or
          // CaptionFontSize are not scaled here and keep whatever was last assigned to them.
          this.RankingFontSize = 16.0 * this._factor;
          this.VideoFontSize = 35.0f * this._factor;
          this.RecoveryFontSize = 16.0 * this._factor;
          this.BarFontSize = 14.0 * this._factor;
          this.ChartFontSize = 13.0 * this._factor;
          this.UserStatusMenuFontSize = 25.0 * this._factor;
          this.UserStatusValueFontSize = 25.0 * this._factor;
          this.UserStatusCaptionFontSize = 16.0 * this._factor;
          this.UserStatusAverageFontSize = 16.0 * this._factor;
          this.AnimationOverlayFontSize = 20.0 * this._factor;
        }
      }
    }
    #endregion

    #region FullscreenFactor property

    /// <summary>
    /// Separate factor for the fullscreen layout. It scales only the four Fullscreen sizes set in
    /// its setter and is persisted as Config.Instance.FullscreenFontSizeFactor.
    /// </summary>
    private double _fullscreenFactor = 1.0f;
    public double FullscreenFactor
    {
      get
      {
        return this._fullscreenFactor;
      }
      set
      {
        if (this._fullscreenFactor != value)
        {
          this._fullscreenFactor = value;
          // Here the notifications come before the Config write, the reverse of the Factor setter.
          // The derived preset booleans read _fullscreenFactor, which is already updated by this
          // point.
          OnPropertyChanged("FullscreenFactor");
          OnPropertyChanged("FullscreenNormalSize");
          OnPropertyChanged("FullscreenMediumSize");
          OnPropertyChanged("FullscreenLargeSize");
          OnPropertyChanged("FullscreenVeryLargeSize");

          Config.Instance.FullscreenFontSizeFactor = this._fullscreenFactor;
          // For example, FullscreenFactor 1.5 yields value 37.5, caption 24, average 24 and graph
          // 19.5. The graph size goes through a setter that only notifies and does not write to
          // the application resources.
          this.FullscreenUserStatusValueFontSize = 25.0 * this._fullscreenFactor;
          this.FullscreenUserStatusCaptionFontSize = 16.0 * this._fullscreenFactor;
          this.FullscreenUserStatusAverageFontSize = 16.0 * this._fullscreenFactor;
          this.FullscreenGraphFontSize = 13.0 * this._fullscreenFactor;
        }
      }
    }
    #endregion

    #region IsNormalSize property

    /// <summary>
    /// Preset flag for the normal size, shaped for two-way binding to a group of options. The
    /// getter compares exactly with 1.0, and any factor other than the four preset values 1.0,
    /// 1.25, 1.5 and 2.0 leaves all four flags false. Assigning false does nothing, so unchecking
    /// one option never alters the factor; only assigning true switches it.
    /// </summary>
    public bool NormalSize
    {
      get
      {
        return this._factor == 1.0f;
      }
      set
      {
        if (value)
          this.Factor = 1.0f;
      }
    }
    #endregion IsNormalSize property

    #region IsMediumSize property

    public bool MediumSize
    {
      get
      {
        // 1.25f is exactly representable in binary, so once widened to double it compares equal to
        // a factor that was set through this property's setter.
        return this._factor == 1.25f;
      }
      set
      {
        if (value)
          this.Factor = 1.25f;
      }
    }
    #endregion IsMediumSize property

    #region IsLargeSize property

    public bool LargeSize
    {
      get
      {
        return this._factor == 1.5f;
      }
      set
      {
        if (value)
          this.Factor = 1.5f;
      }
    }
    #endregion IsLargeSize property

    #region IsVeryLargeSize property

    public bool VeryLargeSize
    {
      get
      {
        return this._factor == 2.0f;
      }
      set
      {
        if (value)
          this.Factor = 2.0f;
      }
    }
    #endregion IsVeryLargeSize property

    #region IsFullscreenNormalSize property

    /// <summary>
    /// Fullscreen counterpart of NormalSize. It uses the same exact comparison against
    /// _fullscreenFactor and the same rule that only assigning true changes the factor.
    /// </summary>
    public bool FullscreenNormalSize
    {
      get
      {
        return this._fullscreenFactor == 1.0f;
      }
      set
      {
        if (value)
          this.FullscreenFactor = 1.0f;
      }
    }
    #endregion IsFullscreenNormalSize property

    #region IsFullscreenMediumSize property

    public bool FullscreenMediumSize
    {
      get
      {
        return this._fullscreenFactor == 1.25f;
      }
      set
      {
        if (value)
          this.FullscreenFactor = 1.25f;
      }
    }
    #endregion IsFullscreenMediumSize property

    #region IsFullscreenLargeSize property

    public bool FullscreenLargeSize
    {
      get
      {
        return this._fullscreenFactor == 1.5f;
      }
      set
      {
        if (value)
          this.FullscreenFactor = 1.5f;
      }
    }
    #endregion IsFullscreenLargeSize property

    #region IsFullscreenVeryLargeSize property

    public bool FullscreenVeryLargeSize
    {
      get
      {
        return this._fullscreenFactor == 2.0f;
      }
      set
      {
        if (value)
          this.FullscreenFactor = 2.0f;
      }
    }
    #endregion IsFullscreenVeryLargeSize property

    #region RankingColumn1 property

    /// <summary>
    /// Column widths for the ranking layout, computed on each read rather than stored, which is why
    /// the Factor setter announces all three names. At Factor 1.5 the three columns are 60, 165 and
    /// 202.5.
    /// </summary>
    public double RankingColumn1
    {
      get
      {
        return 40.0f * this._factor;
      }
    }
    #endregion RankingColumn1 property

    #region RankingColumn2 property

    public double RankingColumn2
    {
      get
      {
        return 110.0f * this._factor;
      }
    }
    #endregion RankingColumn2 property

    #region RankingColumn3 property

    public double RankingColumn3
    {
      get
      {
        return 135.0f * this._factor;
      }
    }
    #endregion RankingColumn3 property

    #region NormalFontSize property

    /// <summary>
    /// Unscaled size with its own setter: a real change notifies and then refreshes the application
    /// resource. The initializer is never written to the resources, only a setter call with a
    /// different value is, so until then the resource key keeps whatever value it already had.
    /// </summary>
    private double _normalFontSize = 14.0;
    public double NormalFontSize
    {
      get
      {
        return this._normalFontSize;
      }
      set
      {
        if (this._normalFontSize != value)
        {
          this._normalFontSize = value;
          OnPropertyChanged("NormalFontSize");
          // ResourceDictionary.Add throws when the key already exists, and Remove does nothing for
          // an absent key. Removing first therefore lets the same two lines work for the first
          // write and every later one. Replacing the entry also lets DynamicResource references to
          // this key pick up the new value.
          Application.Current.Resources.Remove("NormalFontSize");
          Application.Current.Resources.Add("NormalFontSize", this._normalFontSize);
        }
      }
    }
    #endregion NormalFontSize property

    #region CaptionFontSize property

    private double _captionFontSize = 30.0;
    public double CaptionFontSize
    {
      get
      {
        return this._captionFontSize;
      }
      set
      {
        if (this._captionFontSize != value)
        {
          this._captionFontSize = value;
          // Each resource-backed size repeats this notify, remove and add sequence under a key
          // equal to its property name, so bindings to this object and resource lookups yield the
          // same number.
          OnPropertyChanged("CaptionFontSize");
          Application.Current.Resources.Remove("CaptionFontSize");
          Application.Current.Resources.Add("CaptionFontSize", this._captionFontSize);
        }
      }
    }
    #endregion CaptionFontSize property

    #region LargeCaptionFontSize property

    private double _largeCaptionFontSize = 25.0;
    public double LargeCaptionFontSize
    {
      get
      {
        return this._largeCaptionFontSize;
      }
      set
      {
        if (this._largeCaptionFontSize != value)
        {
          this._largeCaptionFontSize = value;
          OnPropertyChanged("LargeCaptionFontSize");
          Application.Current.Resources.Remove("LargeCaptionFontSize");
          Application.Current.Resources.Add("LargeCaptionFontSize", this._largeCaptionFontSize);
        }
      }
    }
    #endregion

    #region SmallFontSize property

    private double _smallFontSize = 13.0;
    public double SmallFontSize
    {
      get
      {
        return this._smallFontSize;
      }
      set
      {
        if (this._smallFontSize != value)
        {
          this._smallFontSize = value;
          OnPropertyChanged("SmallFontSize");
          Application.Current.Resources.Remove("SmallFontSize");
          Application.Current.Resources.Add("SmallFontSize", this._smallFontSize);
        }
      }
    }
    #endregion SmallFontSize property

    #region RankingFontSize property

    private double _rankingFontSize = 16.0;
    public double RankingFontSize
    {
      get
      {
        return this._rankingFontSize;
      }
      set
      {
        if (this._rankingFontSize != value)
        {
          this._rankingFontSize = value;
          OnPropertyChanged("RankingFontSize");
          Application.Current.Resources.Remove("RankingFontSize");
          Application.Current.Resources.Add("RankingFontSize", this._rankingFontSize);
        }
      }
    }
    #endregion RankingFontSize property

    #region VideoFontSize property

    private double _videoFontSize = 35.0;
    public double VideoFontSize
    {
      get
      {
        return this._videoFontSize;
      }
      set
      {
        if (this._videoFontSize != value)
        {
          this._videoFontSize = value;
          OnPropertyChanged("VideoFontSize");
          Application.Current.Resources.Remove("VideoFontSize");
          Application.Current.Resources.Add("VideoFontSize", this._videoFontSize);
        }
      }
    }
    #endregion VideoFontSize property

    #region DeviceTextFontSize property

    private double _deviceTextFontSize = 30.0;
    public double DeviceTextFontSize
    {
      get
      {
        return this._deviceTextFontSize;
      }
      set
      {
        if (this._deviceTextFontSize != value)
        {
          this._deviceTextFontSize = value;
          OnPropertyChanged("DeviceTextFontSize");
          Application.Current.Resources.Remove("DeviceTextFontSize");
          Application.Current.Resources.Add("DeviceTextFontSize", this._deviceTextFontSize);
        }
      }
    }
    #endregion DeviceTextFontSize property

    #region PathLabelFontSize property

    /// <summary>
    /// Unlike the resource-backed sizes, this setter only raises the notification. The value is
    /// reachable through bindings to this object and never appears in the application resources
    /// under this name.
    /// </summary>
    private double _pathLabelFontSize = 17.0;
    public double PathLabelFontSize
    {
      get
      {
        return this._pathLabelFontSize;
      }
      set
      {
        if (this._pathLabelFontSize != value)
        {
          this._pathLabelFontSize = value;
          OnPropertyChanged("PathLabelFontSize");
        }
      }
    }
    #endregion PathLabelFontSize property

    #region StartTargetLabelFontSize property

    /// <summary>
    /// Notify-only like PathLabelFontSize, so this value is not mirrored into the application
    /// resources either.
    /// </summary>
    private double _startTargetLabelFontSize = 20.0f;
    public double StartTargetLabelFontSize
    {
      get
      {
        return this._startTargetLabelFontSize;
      }
      set
      {
        if (this._startTargetLabelFontSize != value)
        {
          this._startTargetLabelFontSize = value;
          OnPropertyChanged("StartTargetLabelFontSize");
        }
      }
    }
    #endregion StartTargetLabelFontSize property

    #region ExpanderFontSize property

    private double _expanderFontSize = 15.0;
    public double ExpanderFontSize
    {
      get
      {
        return this._expanderFontSize;
      }
      set
      {
        if (this._expanderFontSize != value)
        {
          this._expanderFontSize = value;
          OnPropertyChanged("ExpanderFontSize");
          Application.Current.Resources.Remove("ExpanderFontSize");
          Application.Current.Resources.Add("ExpanderFontSize", this._expanderFontSize);
        }
      }
    }
    #endregion ExpanderFontSize property

    #region SmallCaptionFontSize property

    private double _smallCaptionFontSize = 15.0;
    public double SmallCaptionFontSize
    {
      get
      {
        return this._smallCaptionFontSize;
      }
      set
      {
        if (this._smallCaptionFontSize != value)
        {
          this._smallCaptionFontSize = value;
          OnPropertyChanged("SmallCaptionFontSize");
          Application.Current.Resources.Remove("SmallCaptionFontSize");
          Application.Current.Resources.Add("SmallCaptionFontSize", this._smallCaptionFontSize);
        }
      }
    }
    #endregion SmallCaptionFontSize property

    #region TimeFontSize property

    private double _timeFontSize = 20.0;
    public double TimeFontSize
    {
      get
      {
        return this._timeFontSize;
      }
      set
      {
        if (this._timeFontSize != value)
        {
          this._timeFontSize = value;
          OnPropertyChanged("TimeFontSize");
          Application.Current.Resources.Remove("TimeFontSize");
          Application.Current.Resources.Add("TimeFontSize", this._timeFontSize);
        }
      }
    }
    #endregion TimeFontSize property

    #region StatusFontSize property

    private double _statusFontSize = 15.0;
    public double StatusFontSize
    {
      get
      {
        return this._statusFontSize;
      }
      set
      {
        if (this._statusFontSize != value)
        {
          this._statusFontSize = value;
          OnPropertyChanged("StatusFontSize");
          Application.Current.Resources.Remove("StatusFontSize");
          Application.Current.Resources.Add("StatusFontSize", this._statusFontSize);
        }
      }
    }
    #endregion StatusFontSize property

    #region MediumCaptionFontSize property

    private double _mediumCaptionFontSize = 20.0;
    public double MediumCaptionFontSize
    {
      get
      {
        return this._mediumCaptionFontSize;
      }
      set
      {
        if (this._mediumCaptionFontSize != value)
        {
          this._mediumCaptionFontSize = value;
          OnPropertyChanged("MediumCaptionFontSize");
          Application.Current.Resources.Remove("MediumCaptionFontSize");
          Application.Current.Resources.Add("MediumCaptionFontSize", this._mediumCaptionFontSize);
        }
      }
    }
    #endregion MediumCaptionFontSize property

    #region SmallerFontSize property

    private double _smallerFontSize = 13.0;
    public double SmallerFontSize
    {
      get
      {
        return this._smallerFontSize;
      }
      set
      {
        if (this._smallerFontSize != value)
        {
          this._smallerFontSize = value;
          OnPropertyChanged("SmallerFontSize");
          Application.Current.Resources.Remove("SmallerFontSize");
          Application.Current.Resources.Add("SmallerFontSize", this._smallerFontSize);
        }
      }
    }
    #endregion SmallerFontSize property

    #region RecoveryFontSize property

    private double _recoveryFontSize = 16.0f;
    public double RecoveryFontSize
    {
      get
      {
        return this._recoveryFontSize;
      }
      set
      {
        if (this._recoveryFontSize != value)
        {
          this._recoveryFontSize = value;
          OnPropertyChanged("RecoveryFontSize");
          Application.Current.Resources.Remove("RecoveryFontSize");
          Application.Current.Resources.Add("RecoveryFontSize", this._recoveryFontSize);
        }
      }
    }
    #endregion RecoveryFontSize property

    #region TextModeFontSize property

    /// <summary>
    /// The text-mode sizes (100, 80, 85 and 70) are much larger than the rest, and neither factor
    /// touches them, so they change only through direct assignment.
    /// </summary>
    private double _textModeFontSize = 100.0f;
    public double TextModeFontSize
    {
      get
      {
        return this._textModeFontSize;
      }
      set
      {
        if (this._textModeFontSize != value)
        {
          this._textModeFontSize = value;
          OnPropertyChanged("TextModeFontSize");
          Application.Current.Resources.Remove("TextModeFontSize");
          Application.Current.Resources.Add("TextModeFontSize", this._textModeFontSize);
        }
      }
    }
    #endregion TextModeFontSize property

    #region TextModeCaptionFontSize property

    private double _textModeCaptionFontSize = 80.0f;
    public double TextModeCaptionFontSize
    {
      get
      {
        return this._textModeCaptionFontSize;
      }
      set
      {
        if (this._textModeCaptionFontSize != value)
        {
          this._textModeCaptionFontSize = value;
          OnPropertyChanged("TextModeCaptionFontSize");
          Application.Current.Resources.Remove("TextModeCaptionFontSize");
          Application.Current.Resources.Add("TextModeCaptionFontSize", this._textModeCaptionFontSize);
        }
      }
    }
    #endregion TextModeCaptionFontSize property

    #region TextModeDeviceTextFontSize property

    private double _textModeDeviceTextFontSize = 85.0f;
    public double TextModeDeviceTextFontSize
    {
      get
      {
        return this._textModeDeviceTextFontSize;
      }
      set
      {
        if (this._textModeDeviceTextFontSize != value)
        {
          this._textModeDeviceTextFontSize = value;
          OnPropertyChanged("TextModeDeviceTextFontSize");
          Application.Current.Resources.Remove("TextModeDeviceTextFontSize");
          Application.Current.Resources.Add("TextModeDeviceTextFontSize", this._textModeDeviceTextFontSize);
        }
      }
    }
    #endregion TextModeDeviceTextFontSize property

    #region TextModeAverageFontSize property

    private double _textModeAverageFontSize = 70.0f;
    public double TextModeAverageFontSize
    {
      get
      {
        return this._textModeAverageFontSize;
      }
      set
      {
        if (this._textModeAverageFontSize != value)
        {
          this._textModeAverageFontSize = value;
          OnPropertyChanged("TextModeAverageFontSize");
          Application.Current.Resources.Remove("TextModeAverageFontSize");
          Application.Current.Resources.Add("TextModeAverageFontSize", this._textModeAverageFontSize);
        }
      }
    }
    #endregion TextModeAverageFontSize property

    #region SmallMediumCaptionFontSize property

    private double _smallMediumCaptionFontSize = 18.0;
    public double SmallMediumCaptionFontSize
    {
      get
      {
        return this._smallMediumCaptionFontSize;
      }
      set
      {
        if (this._smallMediumCaptionFontSize != value)
        {
          this._smallMediumCaptionFontSize = value;
          OnPropertyChanged("SmallMediumCaptionFontSize");
          Application.Current.Resources.Remove("SmallMediumCaptionFontSize");
          Application.Current.Resources.Add("SmallMediumCaptionFontSize", this._smallMediumCaptionFontSize);
        }
      }
    }
    #endregion SmallMediumCaptionFontSize property

    #region LargeFontSize property

    private double _largeFontSize = 17.0;
    public double LargeFontSize
    {
      get
      {
        return this._largeFontSize;
      }
      set
      {
        if (this._largeFontSize != value)
        {
          this._largeFontSize = value;
          OnPropertyChanged("LargeFontSize");
          Application.Current.Resources.Remove("LargeFontSize");
          Application.Current.Resources.Add("LargeFontSize", this._largeFontSize);
        }
      }
    }
    #endregion

    #region MediumFontSize property

    private double _mediumFontSize = 16.0;
    public double MediumFontSize
    {
      get
      {
        return this._mediumFontSize;
      }
      set
      {
        if (this._mediumFontSize != value)
        {
          this._mediumFontSize = value;
          OnPropertyChanged("MediumFontSize");
          Application.Current.Resources.Remove("MediumFontSize");
          Application.Current.Resources.Add("MediumFontSize", this._mediumFontSize);
        }
      }
    }
    #endregion

    #region BarFontSize property

    private double _barFontSize = 14.0;
    public double BarFontSize
    {
      get
      {
        return this._barFontSize;
      }
      set
      {
        if (this._barFontSize != value)
        {
          this._barFontSize = value;
          OnPropertyChanged("BarFontSize");
          Application.Current.Resources.Remove("BarFontSize");
          Application.Current.Resources.Add("BarFontSize", this._barFontSize);
        }
      }
    }
    #endregion

    #region ChartFontSize property

    /// <summary>
    /// Scaled by Factor with multiplier 13, so its initializer matches its value at factor 1.0.
    /// </summary>
    private double _ChartFontSize = 13.0;
    public double ChartFontSize
    {
      get
      {
        return this._ChartFontSize;
      }
      set
      {
        if (this._ChartFontSize != value)
        {
          this._ChartFontSize = value;
          OnPropertyChanged("ChartFontSize");
          Application.Current.Resources.Remove("ChartFontSize");
          Application.Current.Resources.Add("ChartFontSize", this._ChartFontSize);
        }
      }
    }
    #endregion

    #region UserStatusMenuFontSize property

    /// <summary>
    /// The four user-status sizes are all rewritten on each Factor change, at 25, 25, 16 and 16
    /// times the factor.
    /// </summary>
    private double _userStatusMenuFontSize = 25.0f;
    public double UserStatusMenuFontSize
    {
      get
      {
        return this._userStatusMenuFontSize;
      }
      set
      {
        if (this._userStatusMenuFontSize != value)
        {
          this._userStatusMenuFontSize = value;
          OnPropertyChanged("UserStatusMenuFontSize");
          Application.Current.Resources.Remove("UserStatusMenuFontSize");
          Application.Current.Resources.Add("UserStatusMenuFontSize", this._userStatusMenuFontSize);
        }
      }
    }
    #endregion UserStatusMenuFontSize property

    #region UserStatusValueFontSize property

    private double _userStatusValueFontSize = 25.0f;
    public double UserStatusValueFontSize
    {
      get
      {
        return this._userStatusValueFontSize;
      }
      set
      {
        if (this._userStatusValueFontSize != value)
        {
          this._userStatusValueFontSize = value;
          OnPropertyChanged("UserStatusValueFontSize");
          Application.Current.Resources.Remove("UserStatusValueFontSize");
          Application.Current.Resources.Add("UserStatusValueFontSize", this._userStatusValueFontSize);
        }
      }
    }
    #endregion UserStatusValueFontSize property

    #region UserStatusCaptionFontSize property

    private double _userStatusCaptionFontSize = 16.0f;
    public double UserStatusCaptionFontSize
    {
      get
      {
        return this._userStatusCaptionFontSize;
      }
      set
      {
        if (this._userStatusCaptionFontSize != value)
        {
          this._userStatusCaptionFontSize = value;
          OnPropertyChanged("UserStatusCaptionFontSize");
          Application.Current.Resources.Remove("UserStatusCaptionFontSize");
          Application.Current.Resources.Add("UserStatusCaptionFontSize", this._userStatusCaptionFontSize);
        }
      }
    }
    #endregion UserStatusCaptionFontSize property

    #region UserStatusAverageFontSize property

    private double _userStatusAverageFontSize = 16.0f;
    public double UserStatusAverageFontSize
    {
      get
      {
        return this._userStatusAverageFontSize;
      }
      set
      {
        if (this._userStatusAverageFontSize != value)
        {
          this._userStatusAverageFontSize = value;
          OnPropertyChanged("UserStatusAverageFontSize");
          Application.Current.Resources.Remove("UserStatusAverageFontSize");
          Application.Current.Resources.Add("UserStatusAverageFontSize", this._userStatusAverageFontSize);
        }
      }
    }
    #endregion UserStatusAverageFontSize property

    #region FullscreenUserStatusValueFontSize property

    /// <summary>
    /// The fullscreen user-status sizes are driven by FullscreenFactor rather than Factor, so the
    /// two layouts scale independently. Their initializers match the multipliers at 1.0.
    /// </summary>
    private double _fullscreenUserStatusValueFontSize = 25.0f;
    public double FullscreenUserStatusValueFontSize
    {
      get
      {
        return this._fullscreenUserStatusValueFontSize;
      }
      set
      {
        if (this._fullscreenUserStatusValueFontSize != value)
        {
          this._fullscreenUserStatusValueFontSize = value;
          OnPropertyChanged("FullscreenUserStatusValueFontSize");
          Application.Current.Resources.Remove("FullscreenUserStatusValueFontSize");
          Application.Current.Resources.Add("FullscreenUserStatusValueFontSize", this._fullscreenUserStatusValueFontSize);
        }
      }
    }
    #endregion FullscreenUserStatusValueFontSize property

    #region FullscreenUserStatusCaptionFontSize property

    private double _fullscreenUserStatusCaptionFontSize = 16.0f;
    public double FullscreenUserStatusCaptionFontSize
    {
      get
      {
        return this._fullscreenUserStatusCaptionFontSize;
      }
      set
      {
        if (this._fullscreenUserStatusCaptionFontSize != value)
        {
          this._fullscreenUserStatusCaptionFontSize = value;
          OnPropertyChanged("FullscreenUserStatusCaptionFontSize");
          Application.Current.Resources.Remove("FullscreenUserStatusCaptionFontSize");
          Application.Current.Resources.Add("FullscreenUserStatusCaptionFontSize", this._fullscreenUserStatusCaptionFontSize);
        }
      }
    }
    #endregion FullscreenUserStatusCaptionFontSize property

    #region FullscreenUserStatusAverageFontSize property

    private double _fullscreenUserStatusAverageFontSize = 16.0f;
    public double FullscreenUserStatusAverageFontSize
    {
      get
      {
        return this._fullscreenUserStatusAverageFontSize;
      }
      set
      {
        if (this._fullscreenUserStatusAverageFontSize != value)
        {
          this._fullscreenUserStatusAverageFontSize = value;
          OnPropertyChanged("FullscreenUserStatusAverageFontSize");
          Application.Current.Resources.Remove("FullscreenUserStatusAverageFontSize");
          Application.Current.Resources.Add("FullscreenUserStatusAverageFontSize", this._fullscreenUserStatusAverageFontSize);
        }
      }
    }
    #endregion FullscreenUserStatusAverageFontSize property

    #region FullscreenGraphFontSize property

    /// <summary>
    /// Set by the FullscreenFactor setter. Like PathLabelFontSize it only notifies and is not
    /// mirrored into the application resources.
    /// </summary>
    private double _fullscreenGraphFontSize = 13.0f;
    public double FullscreenGraphFontSize
    {
      get
      {
        return this._fullscreenGraphFontSize;
      }
      set
      {
        if (this._fullscreenGraphFontSize != value)
        {
          this._fullscreenGraphFontSize = value;
          OnPropertyChanged("FullscreenGraphFontSize");
        }
      }
    }
    #endregion FullscreenGraphFontSize property

    #region InfoStripsFontSize property

    /// <summary>
    /// Not scaled by either factor, so it changes only through direct assignment.
    /// </summary>
    private double _infoStripsFontSize = 14.0f;
    public double InfoStripsFontSize
    {
      get
      {
        return this._infoStripsFontSize;
      }
      set
      {
        if (this._infoStripsFontSize != value)
        {
          this._infoStripsFontSize = value;
          OnPropertyChanged("InfoStripsFontSize");
          Application.Current.Resources.Remove("InfoStripsFontSize");
          Application.Current.Resources.Add("InfoStripsFontSize", this._infoStripsFontSize);
        }
      }
    }
    #endregion InfoStripsFontSize property

    #region AnimationOverlayFontSize property

    /// <summary>
    /// The last size scaled by Factor, at 20 times the factor, so Factor 2.0 gives 40.
    /// </summary>
    private double _animationOverlayFontSize = 20.0f;
    public double AnimationOverlayFontSize
    {
      get
      {
        return this._animationOverlayFontSize;
      }
      set
      {
        if (this._animationOverlayFontSize != value)
        {
          this._animationOverlayFontSize = value;
          OnPropertyChanged("AnimationOverlayFontSize");
          Application.Current.Resources.Remove("AnimationOverlayFontSize");
          Application.Current.Resources.Add("AnimationOverlayFontSize", this._animationOverlayFontSize);
        }
      }
    }
    #endregion AnimationOverlayFontSize property

    #region ListViewHeaderFontSize property

    /// <summary>
    /// Unscaled header size with the usual notify, remove and add setter.
    /// </summary>
    private double _listViewHeaderFontSize = 15.0;
    public double ListViewHeaderFontSize
    {
      get
      {
        return this._listViewHeaderFontSize;
      }
      set
      {
        if (this._listViewHeaderFontSize != value)
        {
          this._listViewHeaderFontSize = value;
          OnPropertyChanged("ListViewHeaderFontSize");
          Application.Current.Resources.Remove("ListViewHeaderFontSize");
          Application.Current.Resources.Add("ListViewHeaderFontSize", this._listViewHeaderFontSize);
        }
      }
    }
    #endregion ListViewHeaderFontSize property

  }

  //-----------------------------------------------------------------------------------------
  public partial class GARVATROInfo : System.Windows.Controls.UserControl
  {
    /// <summary>
    /// Template parts resolved in OnApplyTemplate. The control template must supply
    /// PART_CloseButton as a Button and PART_Caption as a TextBlock. Otherwise the cast throws, or
    /// the following member access fails on a null result.
    /// </summary>
    private Button btClose;
    private TextBlock tbCaption;
    /// <summary>
    /// Nested message loop that keeps showInfo blocked while the overlay is open. It is non-null
    /// only between showInfo creating it and clearing it after PushFrame returns. The close
    /// handlers check for null so that they do nothing outside that window.
    /// </summary>
    private DispatcherFrame frame;

    //---------------------------------------------------------------------------------------
    public GARVATROInfo()
      : base()
    {
      this.InitializeComponent();
      // PreviewKeyDown is the tunnelling event, so Escape and Enter reach this handler before any
      // child control inside the overlay can handle them.
      this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(GARVATROInfo_PreviewKeyDown);
    }

    //---------------------------------------------------------------------------------------
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Template children exist only once the template is applied, which is why the Click handler
      // and the caption text are wired here rather than in the constructor. The caption text comes
      // from GARVATROModel.GetResource with the key Caption_GARVATROInfo.
      this.btClose = (Button)GetTemplateChild("PART_CloseButton");
      this.btClose.Click += new RoutedEventHandler(this.BtClose_Click);

      this.tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
      this.tbCaption.Text = GARVATROModel.GetResource("Caption_GARVATROInfo");
    }

    //---------------------------------------------------------------------------------------
    private void BtClose_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      if (this.frame != null)
      {
        // Clearing Continue makes Dispatcher.PushFrame in showInfo return, after which showInfo
        // removes the overlay.
        this.frame.Continue = false;
      }
    }

    //---------------------------------------------------------------------------------------
    private void GARVATROInfo_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Escape and Enter both close the overlay the same way. The key is marked handled even when
      // no frame is running, so these keys never reach other handlers while the overlay has focus.
      if (e.Key == Key.Escape)
      {
        if (this.frame != null)
        {
          this.frame.Continue = false;
        }
        e.Handled = true;
      }
      else
        if (e.Key == Key.Enter || e.Key == Key.Return)
        {
          if (this.frame != null)
          {
            this.frame.Continue = false;
          }
          e.Handled = true;
        }
    }

    //---------------------------------------------------------------------------------------
    public static void showInfo()
    {
      // The order matters. The overlay is shown first, then the frame is stored on the control so
      // the close handlers can reach it, and then PushFrame blocks this call while still pumping
      // messages, so input and rendering continue. Only after a handler clears Continue does
      // control return here to remove the overlay and drop the frame. The frame is created with
      // exitWhenRequested true, so a dispatcher shutdown request also makes PushFrame return.
      GARVATROModel.Instance.showModal(GARVATROModel.Instance.GARVATROInfoControl, false);
      GARVATROModel.Instance.GARVATROInfoControl.frame = new DispatcherFrame(true);
      Dispatcher.PushFrame(GARVATROModel.Instance.GARVATROInfoControl.frame);
      GARVATROModel.Instance.removeModal(GARVATROModel.Instance.GARVATROInfoControl);
      // Clearing the reference returns the control to the state where the close handlers do
      // nothing, ready for the next showInfo call.
      GARVATROModel.Instance.GARVATROInfoControl.frame = null;
    }

    //---------------------------------------------------------------------------------------
    private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // Same exit path as the close button: it ends the nested frame so showInfo can remove the
      // overlay.
      if (this.frame != null) {
        this.frame.Continue = false;
      }
    }

    //---------------------------------------------------------------------------------------
    private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
      // The absolute URI is passed to Process.Start as the target to launch. Any exception from
      // the launch is swallowed, so a failed start neither propagates out of this event handler
      // nor closes the overlay.
      try
      {
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
      }
      catch (Exception)
      {
      }
      // Marking the event handled stops the hyperlink's own navigation, so the link is opened only
      // through the launch above.
      e.Handled = true;
    }

    //---------------------------------------------------------------------------------------
    private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // Hands the click to the model's controller through activateBing. Nothing here clears the
      // frame, so the overlay stays open.
      GARVATROModel.Instance.Controller.activateBing();
    }
  }

  //-----------------------------------------------------------------------------------------
  public partial class GARVATROLogo : System.Windows.Controls.UserControl
  {
    //---------------------------------------------------------------------------------------
    public GARVATROLogo()
      : base()
    {
      this.InitializeComponent();
    }

    //---------------------------------------------------------------------------------------
    public void SetRotation(int r)
    {
      // Assigns the integer straight to the Angle of the element named rotation. There is no range
      // check or normalisation, so a value beyond 360 is passed through as given.
      this.rotation.Angle = r;
    }

    //---------------------------------------------------------------------------------------
    public Viewport3D GetViewPort()
    {
      // Detaches Viewport1 from layoutGrid and returns it so the caller can add it to another
      // parent. A WPF element can have only one visual parent, so it has to leave this grid first.
      // Afterwards the logo no longer shows the viewport, and a later call returns the same object
      // with nothing left to remove.
      Viewport3D vwp = this.Viewport1;
      this.layoutGrid.Children.Remove(vwp);
      return vwp;
    }
  }

  //-----------------------------------------------------------------------------------------
  class WorldPlanet : SphereGeometry3D
  {
    public WorldPlanet()
    {
      // Every instance starts with Radius 70 and Separators 20 on the base sphere. A caller that
      // needs other values must assign them after construction.
      this.Radius = 70;
      this.Separators = 20;
    }
  }
}
