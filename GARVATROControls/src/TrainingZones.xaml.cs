/*
 * Lets the user edit the pulse zones of ControlsModel.Instance.ZoneConfig in a modal dialog.
 * initForm copies each zone into a ZoneItem with its bounds scaled to percent, shows the control
 * through showModal, and then blocks in a nested dispatcher frame. That frame ends when OK, the
 * close button or Escape stops it. Only after OK does initForm replace the whole zone list with
 * the edited items, scaled back to fractions, and take ShowZones from the check box. The cancel
 * flag and the frame are the state shared between initForm and the click handlers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using GARVATRO.DataModel;

namespace GARVATRO.Controls
{
    /// <summary>
    /// Edits the pulse zones in ControlsModel.Instance.ZoneConfig (bounds as fractions of the
    /// maximum pulse, shown in percent) and whether the charts show them (ShowZones).
    /// </summary>
    public partial class TrainingZones : UserControl
    {
        /// <summary>
        /// One zone while it is edited; written back to the zone list only on OK.
        /// </summary>
        public class ZoneItem
        {
            public bool Show { get; set; }
            public string Name { get; set; }
            public double MinPercent { get; set; }
            public double MaxPercent { get; set; }
            public CColor ZoneColor { get; set; }

            /// <summary>
            /// Alpha is always 255, so any transparency in ZoneColor is not shown.
            /// </summary>
            public Brush Brush
            {
                get { return new SolidColorBrush(Color.FromArgb(255, ZoneColor.R, ZoneColor.G, ZoneColor.B)); }
            }
        }

        /// <summary>
        /// initForm sets this for each run. The handlers end the modal loop by clearing its
        /// Continue flag, and before the first run they leave it alone.
        /// </summary>
        private DispatcherFrame dispFrame;
        /// <summary>
        /// initForm resets this on each run, so a close in an earlier run does not turn the next OK
        /// into a cancel.
        /// </summary>
        private bool cancel = false;
        private List<ZoneItem> items = new List<ZoneItem>();

        private Button btClose;
        private TextBlock tbCaption;

        public TrainingZones()
        {
            InitializeComponent();
        }

        public bool ShowZones { get; set; }

        /// <summary>
        /// The zones of a first start: five bands of 10 % from 50 % to 100 % of the maximum pulse.
        /// </summary>
        public static void initFirstConfig()
        {
            string[] names = { "Recovery", "Fat burning", "Aerobic", "Anaerobic", "Maximum" };
            uint[] colors = { 0xFF808080, 0xFF3399FF, 0xFF33CC33, 0xFFFF9900, 0xFFFF3333 };
            for (int i = 0; i < 5; i++)
            {
                ZoneConfig zone = new ZoneConfig();
                zone.Show = true;
                zone.Name = names[i];
                zone.ZoneColor = CColor.CreateFromUInt32(colors[i]);
                // Zone i spans 0.5 + 0.1·i to 0.6 + 0.1·i, so zone 0 covers 0.5 to 0.6 and zone 4
                // covers 0.9 to 1.0. The zones are appended to the existing list rather than
                // replacing it.
                zone.ZonePulseMin = 0.5 + i * 0.1;
                zone.ZonePulseMax = 0.6 + i * 0.1;
                ControlsModel.Instance.ZoneConfig.Add(zone);
            }
        }

        /// <summary>
        /// Shows the zones until OK or close; returns true on OK, after the zones and ShowZones
        /// have taken the edited values.
        /// </summary>
        public bool initForm(bool withoutAnimation)
        {
            cancel = false;
            items.Clear();
            foreach (ZoneConfig zone in ControlsModel.Instance.ZoneConfig)
            {
                items.Add(new ZoneItem { Show = zone.Show, Name = zone.Name, MinPercent = zone.ZonePulseMin * 100, MaxPercent = zone.ZonePulseMax * 100, ZoneColor = zone.ZoneColor });
            }
            // The same list instance is refilled on each run, so clearing ItemsSource first makes
            // the ItemsControl rebuild its rows from it.
            icZones.ItemsSource = null;
            icZones.ItemsSource = items;
            cbShowZones.IsChecked = ShowZones;

            ControlsModel.Instance.showModal(this, withoutAnimation);
            dispFrame = new DispatcherFrame(true);
            // Blocks here while still pumping messages, until a handler sets Continue to false.
            Dispatcher.PushFrame(dispFrame);
            ControlsModel.Instance.closeModal(this, withoutAnimation);

            if (!cancel)
            {
                // The zones are rebuilt from items in their order, so a bound shown as 65 percent
                // is stored as 0.65.
                ControlsModel.Instance.ZoneConfig.Clear();
                foreach (ZoneItem item in items)
                {
                    ZoneConfig zone = new ZoneConfig();
                    zone.Show = item.Show;
                    zone.Name = item.Name;
                    zone.ZoneColor = item.ZoneColor;
                    zone.ZonePulseMin = item.MinPercent / 100;
                    zone.ZonePulseMax = item.MaxPercent / 100;
                    ControlsModel.Instance.ZoneConfig.Add(zone);
                }
                ShowZones = cbShowZones.IsChecked == true;
            }
            return !cancel;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The control template has to supply the parts named PART_CloseButton and
            // PART_Caption.
            btClose = (Button)GetTemplateChild("PART_CloseButton");
            btClose.Click += new RoutedEventHandler(BtClose_Click);

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = ControlsModel.GetResource("Caption_TrainingZones");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (dispFrame != null)
                dispFrame.Continue = false;
        }

        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            // cancel stays false, so initForm writes the edits back.
            if (dispFrame != null)
                dispFrame.Continue = false;
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape is handled as a close, so the edits are discarded.
                BtClose_Click(sender, null);
                e.Handled = true;
            }
        }
    }
}
