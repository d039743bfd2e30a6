/*
 * Runs a modal dialog that asks which kind of bot to race against and returns the choice. GetBot
 * reuses one shared CallBot from the model, resets its selections and shows it. It then blocks in
 * a nested dispatcher frame until OK, Abort or the close button sets cancel and ends the frame.
 * Afterwards it reads the bot type combo, giving either a difficulty level from the stage list of
 * the given device type or the ID of a recorded bot. The recorded-bot list is refilled whenever
 * the services report that loading has finished, and a spinner with a disabled panel covers the
 * loading time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using static GARVATRO.Device.Common;

namespace GARVATRO
{
	public partial class CallBot : UserControl
	{
		/// <summary>
		/// Non-null only while GetBot is inside PushFrame; the buttons set Continue to false on it
		/// so GetBot can return.
		/// </summary>
		private System.Windows.Threading.DispatcherFrame frame;
		/// <summary>
		/// True after the user closes or aborts, false after OK; GetBot reads it once the frame
		/// ends.
		/// </summary>
		private bool cancel;

		Button btClose;
		TextBlock tbCaption;
		Border bCaptionBorder;

		/// <summary>
		/// Device type passed to GetBot; it decides which difficulty list is shown.
		/// </summary>
		private DeviceType selDeviceType;

		public CallBot()
		{
			InitializeComponent();
			GARVATROModel.Instance.DataModel.Services.PropertyChanged += Services_PropertyChanged;
			this.Loaded += CallBot_Loaded;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The template must supply PART_CloseButton and PART_Caption, otherwise the as-cast
			// gives null and the next line throws.
			btClose = this.GetTemplateChild("PART_CloseButton") as Button;
			btClose.Click += BtClose_Click;
			tbCaption = this.GetTemplateChild("PART_Caption") as TextBlock;
			tbCaption.Text = GARVATROModel.GetResource("Caption_CallBot");
			bCaptionBorder = this.GetTemplateChild("PART_CaptionBorder") as Border;
		}
		private void BtClose_Click(object sender, RoutedEventArgs e)
		{
			cancel = true;
			if (frame != null)
				frame.Continue = false;
		}

		private void CallBot_Loaded(object sender, RoutedEventArgs e)
		{
			cbBotType.SelectedIndex = 0;
			// Called by hand because setting index 0 when it is already 0 raises no
			// SelectionChanged, and earlier calls were ignored while the control was not loaded.
			cbBotType_SelectionChanged(null, null);
		}

		private void Services_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if(e.PropertyName == "PossibleBotsLoading")
			{
				if(GARVATROModel.Instance.DataModel.Services.PossibleBotsLoading)
				{
					loadingControl.Visibility = Visibility.Visible;
					controlsPanel.IsEnabled = false;
				}
				else
				{
					loadingControl.Visibility = Visibility.Collapsed;
					controlsPanel.IsEnabled = true;
					// Clearing ItemsSource first makes the combo rebuild its items even if
					// PossibleBots is the same collection instance.
					cbRecorderData.ItemsSource = null;
					cbRecorderData.ItemsSource = GARVATROModel.Instance.DataModel.Services.PossibleBots;
				}
			}
		}


		public static string GetBot(DeviceType devType, out int level, out long dataID)
		{
			level = -1;
			dataID = -1;

			// get instance
			CallBot cb = GARVATROModel.Instance.CallBotControl;
			cb.selDeviceType = devType;

			// init selection
			cb.cbBotType.SelectedIndex = 0;
			cb.cbErgoStages.SelectedIndex = 0;
			cb.cbCrossStages.SelectedIndex = 0;
			cb.cbTreatmillStages.SelectedIndex = 0;
			cb.cbRowerStages.SelectedIndex = 0;

			// load bots?
			if (GARVATROModel.Instance.DataModel.Services.PossibleBotsLoading)
			{
				cb.loadingControl.Visibility = Visibility.Visible;
				cb.controlsPanel.IsEnabled = false;
			}
			else
			{
				cb.loadingControl.Visibility = Visibility.Collapsed;
				cb.controlsPanel.IsEnabled = true;
				cb.cbRecorderData.ItemsSource = null;
				cb.cbRecorderData.ItemsSource = GARVATROModel.Instance.DataModel.Services.PossibleBots;
			}

            GARVATROModel.Instance.showModal(cb, false);

			// Created after showModal; with exitWhenRequested true it also ends when the
			// dispatcher shuts down.
			cb.frame = new System.Windows.Threading.DispatcherFrame(true);

            // set visibility
            cb.cbBotType_SelectionChanged(null, null);

            // Blocks here, while still pumping UI messages, until a button handler sets Continue
            // to false.
            System.Windows.Threading.Dispatcher.PushFrame(cb.frame);
			// Cleared so that clicks after the dialog closes do not touch a finished frame.
			cb.frame = null;

			// remove!
			GARVATROModel.Instance.removeModal(cb, false);

            // return value Ok?
			if (!cb.cancel)
			{
				// yep!
				switch (cb.cbBotType.SelectedIndex)
				{
					case 0:
						switch (devType)
						{
							case DeviceType.Ergo:
								// The level comes from the Tag of the chosen stage item, e.g. a
								// Tag that converts to 3 gives level 3 and the result "default";
								// for any other device type level stays -1.
								level = Convert.ToInt32((cb.cbErgoStages.SelectedItem as ComboBoxItem).Tag);
								break;
							case DeviceType.Cross:
								level = Convert.ToInt32((cb.cbCrossStages.SelectedItem as ComboBoxItem).Tag);
								break;
							case DeviceType.Treadmill:
								level = Convert.ToInt32((cb.cbTreatmillStages.SelectedItem as ComboBoxItem).Tag);
								break;
							case DeviceType.Rower:
								level = Convert.ToInt32((cb.cbRowerStages.SelectedItem as ComboBoxItem).Tag);
								break;
						}
						return "default";
					case 1:
						if (cb.cbRecorderData.SelectedItem != null)
						{
							EvvoVan.RaceData.PossibleBotObject po = cb.cbRecorderData.SelectedItem as EvvoVan.RaceData.PossibleBotObject;
							dataID = po.ID;
							return "recorder";
						}
						// A recorder choice with nothing selected falls through to the empty
						// result, the same as cancelling.
						break;
				}
			}

			return "";
		}

		private void btOk_Click(object sender, RoutedEventArgs e)
		{
			cancel = false;
			if (frame != null)
				frame.Continue = false;
		}

		private void btAbort_Click(object sender, RoutedEventArgs e)
		{
			cancel = true;
			if (frame != null)
				frame.Continue = false;
		}

        private void cbBotType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			// Does nothing before the control is loaded; CallBot_Loaded repeats the call at that
			// point.
			if (!this.IsLoaded)
				return;
            // group visibility
            if (cbBotType.SelectedIndex == 0)
            {
				lbRecorderData.Visibility = Visibility.Collapsed;
				// Only the difficulty list matching selDeviceType is shown; for a device type
				// without its own list, none is visible.
				lbCrossDifficulty.Visibility = selDeviceType == DeviceType.Cross ? Visibility.Visible : Visibility.Collapsed;
				lbTreatmillDifficulty.Visibility = selDeviceType == DeviceType.Treadmill ? Visibility.Visible : Visibility.Collapsed;
				lbErgoDifficulty.Visibility = selDeviceType == DeviceType.Ergo ? Visibility.Visible : Visibility.Collapsed;
				lbRowerDifficulty.Visibility = selDeviceType == DeviceType.Rower ? Visibility.Visible : Visibility.Collapsed;
			}
			else if (cbBotType.SelectedIndex == 1)
            {
				lbRecorderData.Visibility = Visibility.Visible;
				lbCrossDifficulty.Visibility = Visibility.Collapsed;
				lbTreatmillDifficulty.Visibility = Visibility.Collapsed;
				lbErgoDifficulty.Visibility = Visibility.Collapsed;
				lbRowerDifficulty.Visibility = Visibility.Collapsed;
			}


			// Each combo box copies the visibility of its label, so label and list always appear
			// together.
			cbRecorderData.Visibility = lbRecorderData.Visibility;
			cbErgoStages.Visibility = lbErgoDifficulty.Visibility;
			cbCrossStages.Visibility = lbCrossDifficulty.Visibility;
			cbTreatmillStages.Visibility = lbTreatmillDifficulty.Visibility;
			cbRowerStages.Visibility = lbRowerDifficulty.Visibility;
		}
	}
}
