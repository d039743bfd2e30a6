/*
 * A WPF user control edits the fullscreen layout: where each on-screen element docks, its size,
 * its opacity and whether it is shown. Every change goes straight into the FullscreenModel of the
 * fullscreen window. ShowSettings adds the shared instance to the window's modal grid and copies
 * the model into the controls through Load. It then blocks in a nested dispatcher frame until the
 * close button ends that frame. While Load runs, the loading flag makes every change handler
 * return early. Otherwise a handler turns a combo index into a dock value, or a slider percentage
 * into a fraction, and writes it to one model property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Threading;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for FullscreenLayoutSettings.xaml
    /// </summary>
    public partial class FullscreenLayoutSettings : UserControl
    {
        /// <summary>
        /// Close button taken from the control template; its click ends the modal frame.
        /// </summary>
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;
        /// <summary>
        /// Non-null only while ShowSettings is blocked in PushFrame; BtClose_Click ends that frame
        /// through it.
        /// </summary>
        private DispatcherFrame frame;
        /// <summary>
        /// Starts true, so handler calls raised during construction are ignored until Loaded fires.
        /// Load also sets it while it fills the controls, so those assignments are not written back
        /// into the model.
        /// </summary>
        bool loading = true;
        public FullscreenLayoutSettings()
        {
            InitializeComponent();
            this.Loaded += FullscreenLayoutSettings_Loaded;
        }

        void FullscreenLayoutSettings_Loaded(object sender, RoutedEventArgs e)
        {
            loading = false;
        }

        /// <summary>
        /// The template must provide PART_CloseButton and PART_Caption, because their results are
        /// used at once. A missing part would leave a null reference here. The caption text comes
        /// from the application's resource lookup.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)this.GetTemplateChild("PART_CloseButton");
            btClose2.Click += new RoutedEventHandler(BtClose_Click);
            tbCaption = (TextBlock)this.GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATRO.GARVATROModel.GetResource("Caption_FullscreenLayoutSettings"); 
            bCaptionBorder = (Border)this.GetTemplateChild("PART_CaptionBorder");

        }

        /// <summary>
        /// Setting Continue to false makes Dispatcher.PushFrame in ShowSettings return, and the
        /// control is then removed. When the control is not shown modally the frame is null, and
        /// the click does nothing.
        /// </summary>
        void BtClose_Click(object sender, RoutedEventArgs e)
        {
            if (frame != null)
            {
                frame.Continue = false;
            }
        }

        /// <summary>
        /// Read through the singleton on every access, so it always reflects the model the
        /// fullscreen window holds at that moment.
        /// </summary>
        public FullscreenModel Model
        {
            get { return GARVATROModel.Instance.FullScreenWindow.Model; }
        }
        /// <summary>
        /// Fixed limits on the percent scale that Load and the slider handlers use. A value of 40
        /// here matches a model fraction of 0.4.
        /// </summary>
        public double MaxWidthValue
        {
            get { return 40; }
        }
        public double MinWidthValue
        {
            get { return 5; }
        }
        public double MaxHeightValue
        {
            get { return 40; }
        }
        public double MinHeightValue
        {
            get { return 5; }
        }
        public double MinOpacity
        {
            get { return 30; }
        }

        public double MaxOpacity
        {
            get { return 100; }
        }

        /// <summary>
        /// A single shared instance is used. If it is already in the modal grid, the call returns
        /// at once instead of opening it a second time. The frame is created before Load and before
        /// the push, so the close button can always end it. PushFrame keeps pumping messages, so
        /// the settings stay interactive while this call waits. After the frame exits, the control
        /// is removed and the frame is cleared, so later clicks have no effect.
        /// </summary>
        public static void ShowSettings()
        {
            FullscreenLayoutSettings settings = GARVATROModel.Instance.FullscreenLayoutSettingsControl;
            if (!GARVATROModel.Instance.FullScreenWindow.gridModal.Children.Contains(settings))
            {
                GARVATROModel.Instance.FullScreenWindow.gridModal.Children.Add(settings);
                // With true, the frame also exits if the dispatcher is asked to shut down, so the
                // call cannot hang on application exit.
                settings.frame = new DispatcherFrame(true);
                settings.Load();
                Dispatcher.PushFrame(settings.frame);
                GARVATROModel.Instance.FullScreenWindow.gridModal.Children.Remove(settings);
                settings.frame = null;
            }
        }

        /// <summary>
        /// Top maps to 0 and bottom to 1, the only two choices for the status dock. Any other value
        /// gives -1, which leaves the combo box with no selection.
        /// </summary>
        private int GetIndex(FullscreenUserStatusDockType dock)
        {
            switch (dock)
            {
                case FullscreenUserStatusDockType.dtTop:
                    return 0;
                case FullscreenUserStatusDockType.dtBottom:
                    return 1;
            }
            return -1;
        }

        /// <summary>
        /// The inverse of the status GetIndex. Any index other than 0 or 1, including -1 for a
        /// cleared selection, falls back to bottom.
        /// </summary>
        private FullscreenUserStatusDockType GetStatusDock(int index)
        {
            switch (index)
            {
                case 0:
                    return FullscreenUserStatusDockType.dtTop;
                case 1:
                    return FullscreenUserStatusDockType.dtBottom;
            }
            return FullscreenUserStatusDockType.dtBottom;
        }
        /// <summary>
        /// The index order 0 to 5 must match GetDock and the order of the items in each dock combo
        /// box. For example, dtTopCenter is 4, so it selects the fifth item. A value not listed
        /// gives -1, which means no selection.
        /// </summary>
        private int GetIndex(FullscreenLayoutDockType dock)
        {
            switch (dock)
            {
                case FullscreenLayoutDockType.dtTopLeft:
                    return 0;
                case FullscreenLayoutDockType.dtTopRight:
                    return 1;
                case FullscreenLayoutDockType.dtBottomLeft:
                    return 2;
                case FullscreenLayoutDockType.dtBottomRight:
                    return 3;
                case FullscreenLayoutDockType.dtTopCenter:
                    return 4;
                case FullscreenLayoutDockType.dtBottomCenter:
                    return 5;
            }
            return -1;
        }

        /// <summary>
        /// Reverses GetIndex for the six layout docks. An index outside 0 to 5, such as -1 after
        /// the selection is cleared, becomes dtTopLeft.
        /// </summary>
        private FullscreenLayoutDockType GetDock(int index)
        {
            switch (index)
            {
                case 0:
                    return FullscreenLayoutDockType.dtTopLeft;
                case 1:
                    return FullscreenLayoutDockType.dtTopRight;
                case 2:
                    return FullscreenLayoutDockType.dtBottomLeft;
                case 3:
                    return FullscreenLayoutDockType.dtBottomRight;
                case 4:
                    return FullscreenLayoutDockType.dtTopCenter;
                case 5:
                    return FullscreenLayoutDockType.dtBottomCenter;
            }
            return FullscreenLayoutDockType.dtTopLeft;
        }

        /// <summary>
        /// Setting SelectedIndex, IsChecked or Value here raises the change handlers. The loading
        /// flag, set first and cleared last, makes them return without touching the model. Sizes
        /// and opacities are stored as fractions and shown as percentages: a MiniMapHeight of 0.25
        /// puts its slider at 25.
        /// </summary>
        private void Load()
        {
            loading = true;
            cbMiniMapDock.SelectedIndex = GetIndex(Model.MiniMapDock);
            cbCourseProfileDock.SelectedIndex = GetIndex(Model.CourseGraphDock);
            cbOverlayDock.SelectedIndex = GetIndex(Model.MapOverlayDock);
            cbRankingDock.SelectedIndex = GetIndex(Model.RaceRankingDock);
            cbCompassDock.SelectedIndex = GetIndex(Model.CompassDock);
            cbStatusDock.SelectedIndex = GetIndex(Model.UserStatusDock);
            cbUserDock.SelectedIndex = GetIndex(Model.UsernameDock);
            cbCamDock.SelectedIndex = GetIndex(Model.CameraDock);
            cbClockDock.SelectedIndex = GetIndex(Model.ClockDock);
            // Ticked only for stByLayoutSquared; any other size type shows unticked.
            cbMiniMapSquare.IsChecked = Model.MiniMapSizeType == FullscreenLayoutSizeType.stByLayoutSquared;
            sbMiniMapHeight.Value = (Model.MiniMapHeight * 100);
            sbMiniMapWidth.Value = (Model.MiniMapWidth * 100);
            sbCourseGraphHeight.Value = (Model.CourseGraphHeight * 100);
            sbCourseGraphWidth.Value = (Model.CourseGraphWidth * 100);
            // Only the map overlay values are read. The overlay controls stand for both the map
            // and the video overlay, and the handlers copy edits to the video side.
            sbOverlayHeight.Value = (Model.MapOverlayHeight * 100);
            sbOverlayWidth.Value = (Model.MapOverlayWidth * 100);
            sbCompassWidth.Value = (Model.CompassWidth * 100);
            cbMiniMap.IsChecked = Model.MiniMapVisibleByConfig;
            cbCourseProfile.IsChecked = Model.CourseGraphVisibleByConfig;
            cbOverlay.IsChecked = Model.MapOverlayVisibleByConfig;
            cbRanking.IsChecked = Model.RaceRankingVisibleByConfig;
            cbCompass.IsChecked = Model.CompassVisibleByConfig;
            cbStatus.IsChecked = Model.UserStatusVisibleByConfig;
            cbUser.IsChecked = Model.UsernameVisibleByConfig;
            cbCam.IsChecked = Model.CameraVisibleByConfig;
            cbClock.IsChecked = Model.ClockVisibleByConfig;
            sbMiniMapOpacity.Value = Model.MiniMapOpacity * 100;
            sbCourseGraphOpacity.Value = Model.CourseGraphOpacity * 100;
            sbOverlayOpacity.Value = Model.MapOverlayOpacity * 100;
            sbRankingOpacity.Value = Model.RaceRankingOpacity * 100;
            sbCompassOpacity.Value = Model.CompassOpacity * 100;
            sbStatusOpacity.Value = Model.UserStatusOpacity * 100;
            sbUsernameOpacity.Value = Model.UsernameOpacity * 100;
            sbCameraOpacity.Value = Model.CameraOpacity * 100;
            sbClockOpacity.Value = Model.ClockOpacity * 100;
            loading = false;
        }

        /// <summary>
        /// Each handler follows the same pattern: return while loading, then convert the control's
        /// state and write one model property.
        /// </summary>
        private void CbMiniMapDock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loading)
                return;
            Model.MiniMapDock = GetDock(cbMiniMapDock.SelectedIndex);            
        }

        /// <summary>
        /// Reads the current state rather than assuming it is checked. Ticked selects the squared
        /// layout, and unticked selects the plain by-layout size.
        /// </summary>
        private void CbMiniMapSquare_Checked(object sender, RoutedEventArgs e)
        {
            if (loading)
                return;
            Model.MiniMapSizeType = (cbMiniMapSquare.IsChecked.Value) ? FullscreenLayoutSizeType.stByLayoutSquared : FullscreenLayoutSizeType.stByLayout;
        }

        /// <summary>
        /// Percent to fraction: a slider value of 30 becomes a model width of 0.3.
        /// </summary>
        private void SbMiniMapWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.MiniMapWidth = sbMiniMapWidth.Value/100;
        }

        private void SbMiniMapHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.MiniMapHeight = sbMiniMapHeight.Value/100;
        }

        private void CbCourseProfileDock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loading)
                return;
            Model.CourseGraphDock = GetDock(cbCourseProfileDock.SelectedIndex);            
        }

        private void SbCourseGraphWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.CourseGraphWidth = sbCourseGraphWidth.Value /100;
        }

        private void SbCourseGraphHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.CourseGraphHeight = sbCourseGraphHeight.Value/100;
        }

        /// <summary>
        /// The video overlay dock is copied from the map overlay dock just set, so both overlays
        /// share one position.
        /// </summary>
        private void CbOverlayDock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loading)
                return;
            Model.MapOverlayDock = GetDock(cbOverlayDock.SelectedIndex);
            Model.VideoOverlayDock = Model.MapOverlayDock;
        }

        /// <summary>
        /// After conversion the width is mirrored to the video overlay. For example, 20 on the
        /// slider gives 0.2 for both.
        /// </summary>
        private void SbOverlayWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.MapOverlayWidth = sbOverlayWidth.Value/100;
            Model.VideoOverlayWidth = Model.MapOverlayWidth;
        }

        private void SbOverlayHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.MapOverlayHeight = sbOverlayHeight.Value/100;
        }

        private void CbCompassDock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loading)
                return;
            Model.CompassDock = GetDock(cbCompassDock.SelectedIndex);
        }

        private void SbCompassWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.CompassWidth = sbCompassWidth.Value/100;
        }

        private void CbRankingDock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loading)
                return;
            Model.RaceRankingDock = GetDock(cbRankingDock.SelectedIndex);
        }

        /// <summary>
        /// Uses GetStatusDock because the status element only offers top and bottom. The
        /// six-position GetDock would produce other values.
        /// </summary>
        private void CbStatusDock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loading)
                return;
            Model.UserStatusDock = GetStatusDock(cbStatusDock.SelectedIndex);
        }

        private void CbCamDock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loading)
                return;
            Model.CameraDock = GetDock(cbCamDock.SelectedIndex);           
        }

        private void CbUserDock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loading)
                return;
            Model.UsernameDock = GetDock(cbUserDock.SelectedIndex);           
        }

        private void CbClockDock_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (loading)
                return;
            Model.ClockDock = GetDock(cbClockDock.SelectedIndex);
        }

        /// <summary>
        /// Visibility handlers copy the checkbox state directly. Unticking writes false just as
        /// ticking writes true.
        /// </summary>
        private void CbMiniMap_Checked(object sender, RoutedEventArgs e)
        {
            if (loading)
                return;
            Model.MiniMapVisibleByConfig = cbMiniMap.IsChecked.Value;
        }

        private void CbCourseProfile_Checked(object sender, RoutedEventArgs e)
        {
            if (loading)
                return;
            Model.CourseGraphVisibleByConfig = cbCourseProfile.IsChecked.Value;
        }

        /// <summary>
        /// The video overlay visibility follows the map overlay, keeping both overlays switched
        /// together.
        /// </summary>
        private void CbOverlay_Checked(object sender, RoutedEventArgs e)
        {
            if (loading)
                return;
            Model.MapOverlayVisibleByConfig = cbOverlay.IsChecked.Value;
            Model.VideoOverlayVisibleByConfig = Model.MapOverlayVisibleByConfig;
        }

        private void CbCompass_Checked(object sender, RoutedEventArgs e)
        {
            if (loading)
                return;
            Model.CompassVisibleByConfig = cbCompass.IsChecked.Value;
        }

        private void CbRanking_Checked(object sender, RoutedEventArgs e)
        {
            if (loading)
                return;
            Model.RaceRankingVisibleByConfig = cbRanking.IsChecked.Value;
        }

        private void CbStatus_Checked(object sender, RoutedEventArgs e)
        {
            if (loading)
                return;
            Model.UserStatusVisibleByConfig = cbStatus.IsChecked.Value;
        }

        private void CbCam_Checked(object sender, RoutedEventArgs e)
        {
            if (loading)
                return;
            Model.CameraVisibleByConfig = cbCam.IsChecked.Value;
        }

        private void CbUser_Checked(object sender, RoutedEventArgs e)
        {
            if (loading)
                return;
            Model.UsernameVisibleByConfig = cbUser.IsChecked.Value;
        }

        private void CbClock_Checked(object sender, RoutedEventArgs e)
        {
            if (loading)
                return;
            Model.ClockVisibleByConfig = cbClock.IsChecked.Value;
        }

        /// <summary>
        /// Reloads the model from configuration with an empty list of user views, then calls Load
        /// to show the result. Load's loading flag keeps that refresh from writing the same values
        /// back.
        /// </summary>
        private void BtReset_Click(object sender, RoutedEventArgs e)
        {
            Model.LoadFromConfig(new List<GARVATRO.Database.UserView>());
            Load();
        }

        /// <summary>
        /// Opacity uses the same percent scale: 75 on the slider becomes 0.75 in the model.
        /// </summary>
        private void SbMiniMapOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.MiniMapOpacity = sbMiniMapOpacity.Value / 100;
        }

        private void SbCourseGraphOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.CourseGraphOpacity = sbCourseGraphOpacity.Value / 100;
        }

        /// <summary>
        /// The video overlay opacity is written first, then the map overlay copies it, so both
        /// overlays end with the same value.
        /// </summary>
        private void SbOverlayOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.VideoOverlayOpacity = sbOverlayOpacity.Value / 100;
            Model.MapOverlayOpacity = Model.VideoOverlayOpacity;
        }

        private void SbCompassOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.CompassOpacity = sbCompassOpacity.Value / 100;
        }

        private void SbRankingOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.RaceRankingOpacity = sbRankingOpacity.Value / 100;
        }

        private void SbStatusOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.UserStatusOpacity = sbStatusOpacity.Value / 100;
        }

        private void SbCameraOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.CameraOpacity = sbCameraOpacity.Value / 100;
        }

        private void SbUsernameOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.UsernameOpacity = sbUsernameOpacity.Value / 100;
        }

        /// <summary>
        /// Clock opacity follows the same rule as the other opacity sliders, so a slider value of
        /// 50 is written as 0.5.
        /// </summary>
        private void SbClockOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (loading)
                return;
            Model.ClockOpacity = sbClockOpacity.Value / 100;
        }
    }
}
