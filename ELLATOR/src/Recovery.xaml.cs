/*
 * Shows recovery pulse data in a chart. The constructor binds the chart series to a local
 * collection and subscribes to the shared recovery model. Each "Data" change copies the model's
 * points into that collection, in order. The caption's close button is hidden.
 */
using Infragistics.Controls.Charts;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WMGeo;
using PELLERIX.CommonPCL;

namespace GARVATRO
{
    public partial class Recovery : UserControl
    {
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        public Recovery()
        {
            InitializeComponent();
            GARVATROModel.Instance.DataModel.Recovery.PropertyChanged += new PropertyChangedEventHandler(Recovery_PropertyChanged);
            pulseSeries.ItemsSource = data;


        }

        /// <summary>
        /// Bound once as the series source, so updates must change this instance in place rather
        /// than replace it.
        /// </summary>
        ObservableCollection<Point2D> data = new ObservableCollection<Point2D>();



        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            // Collapsed, so this control offers no close path of its own.
            btClose2.Visibility = Visibility.Collapsed;

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_Recovery");

            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        private void Recovery_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Data")
            {
                // The list is cleared and then refilled, so the chart ends up showing exactly the
                // model's current points.
                data.Clear();
                for (int i = 0; i < GARVATROModel.Instance.DataModel.Recovery.Data.Count; i++)
                {
                    data.Add(GARVATROModel.Instance.DataModel.Recovery.Data[i]);
                }
            }
        }
    }
}
