/*
 * A WPF control that shows the rankings of a finished training run and lets the user leave it. It
 * listens to the shared data model: a change to RaceResultRankings copies the rankings into its
 * Rankings dependency property and refreshes the raceRankings list, while a change to
 * TrainingResult turns its key mapping on when a result is present and off when it is null.
 * Releasing Return, or pressing the controller's OK or Info key, calls StopTraining(false) on the
 * model's controller. The template's close button calls CloseTrainingResult instead.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GARVATRO.DataModel;
using GARVATRO.Database;
using GARVATRO.Device;
using static GARVATRO.Device.Common;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for TrainingResult.xaml
    /// </summary>
    public partial class  TrainingResult : UserControl
    {
       

        /// <summary>
        /// Registered as a dependency property so the XAML can bind to Rankings.
        /// </summary>
        public static readonly DependencyProperty RankingsProperty =
                DependencyProperty.Register("Rankings", typeof(List<RaceRanking>), typeof(TrainingResult));
        public List<RaceRanking> Rankings
        {
            get
            {
                return (List<RaceRanking>)GetValue(RankingsProperty);

            }
            set
            {
                SetValue(RankingsProperty, value);
            }
        }
        public TrainingResult()
        {
            InitializeComponent();
            GARVATROModel.Instance.DataModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(DataModel_PropertyChanged);
            // The key mapper is registered on the shared panel mapper under the name
            // "ContinueTraining"; both symbol calls map only Return, in their third position.
            keyExec = new KeyMapperExecuter(GARVATROModel.Instance.DataModel.KeyPanelMapper, "ContinueTraining");
            keyExec.setSymbols(KeySymbols.NONE, KeySymbols.NONE, KeySymbols.ksReturn, KeySymbols.NONE, false, false);           
            keyExec.setControllerSymbols(KeySymbols.NONE, KeySymbols.NONE, KeySymbols.ksReturn, KeySymbols.NONE, KeySymbols.NONE);
            
            keyExec.ButtonDownPressed += new ButtonPressEvent(keyExec_ButtonDownPressed);
            keyExec.OnControllerEvent+=new DeviceControllerEvent(keyExec_OnControllerEvent);
        }

        public void SetPanelActive()
        {
            keyExec.setActive();
        }
        public void SetPanelInactive()
        {
            keyExec.setInactive();
        }

        void keyExec_OnControllerEvent(int handle, ControllerKeys key, int state)
        {
            // A nonzero state counts as a press, so an event with state 0 is ignored.
            if (state != 0)
            {
                if ((key == ControllerKeys.ckOk) || (key == ControllerKeys.ckInfo))
                {
                    GARVATROModel.Instance.Controller.StopTraining(false);
                }
            }
        }

        void keyExec_ButtonDownPressed(bool press)
        {
            // Acts when press is false, so training stops when the key is released.
            if (!press)
            {
                GARVATROModel.Instance.Controller.StopTraining(false);
            }
        }
        void DataModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RaceResultRankings")
            {
                UpdateRankings();
            }
            if (e.PropertyName == "TrainingResult")
            {
                // The key mapper is active only while the model holds a training result.
                if (GARVATROModel.Instance.DataModel.TrainingResult != null)
                {
                    SetPanelActive();
                }
                else
                {
                    SetPanelInactive();
                }
            }
        }
        private void UpdateRankings()
        {
            try
            {
                // A timeout of -1 waits with no limit for the reader lock; the finally block
                // releases it even if the copy throws.
                GARVATROModel.Instance.DataModel.RaceRankingsMutex.AcquireReaderLock(-1);
                if (GARVATROModel.Instance.DataModel.RaceResultRankings.Count == 0)
                {
                    Rankings = null;
                }

                Rankings = new List<RaceRanking>();
                foreach (RaceRanking r in GARVATROModel.Instance.DataModel.RaceResultRankings)
                {
                    Rankings.Add(r);
                }
            }
            finally
            {
                GARVATROModel.Instance.DataModel.RaceRankingsMutex.ReleaseReaderLock();
            }
            // The list is filled after it is assigned to Rankings, so the bound control is told to
            // read its items again; this runs after the lock is released.
            raceRankings.Items.Refresh();

        }

        Button btClose2;
        TextBlock tbCaption;
        Border bCaptionBorder;
        private KeyMapperExecuter keyExec;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += new RoutedEventHandler(BtClose_Click);

            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            // The caption text is read from the "Caption_TrainingResult" resource each time the
            // template is applied.
            tbCaption.Text = GARVATROModel.GetResource("Caption_TrainingResult");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");

        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing is handed to the controller rather than done by this control.
            GARVATROModel.Instance.Controller.CloseTrainingResult();
        }
    }

}
