/*
 * Shows a modal dialog listing the user's trainings and blocks the caller inside a nested
 * dispatcher loop until Close, Cancel or a successful Apply ends it. Apply asks the shared model
 * to load the selected training and turns its negative result codes into localized error messages.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace GARVATRO.Controls
{
  public partial class UserTrainings : UserControl
  {
    private DispatcherFrame frame;
    private Button btClose;
    private TextBlock tbCaption;
    private SendTrainingModel model = new SendTrainingModel();

    public UserTrainings()
    {
      this.InitializeComponent();
      this.DataContext = model;
    }

    public bool initForm()
    {
      ControlsModel.Instance.showModal(this, false);
      model.SelectedTraining = null;
      // Clearing the source first forces the list to rebind, because assigning the same collection
      // instance again would not refresh it.
      lbTrainingData.ItemsSource = null;
      lbTrainingData.ItemsSource = ControlsModel.Instance.DataModel.Services.UserTrainings;
      // PushFrame runs a nested message loop and returns only after a button handler sets Continue
      // to false, so the dialog stays interactive while initForm waits.
      frame = new DispatcherFrame(true);
      Dispatcher.PushFrame(frame);
      // Always true, whichever button ended the loop.
      bool result = true;
      ControlsModel.Instance.closeModal(this, false);
      return result;
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // The control template must supply elements named PART_CloseButton and PART_Caption.
      btClose = (Button)GetTemplateChild("PART_CloseButton");
      btClose.Click += new RoutedEventHandler(BtClose_Click);

      tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
      tbCaption.Text = ControlsModel.GetResource("Caption_UserTrainings");
    }

    private void BtClose_Click(object sender, RoutedEventArgs e)
    {
      // The frame exists only once initForm has pushed it.
      if (frame != null)
        frame.Continue = false;
    }

    private void btApply_Click(object sender, RoutedEventArgs e)
    {
      // A result of 1 means success; negative values are failure codes.
      int res = model.LoadData();
      if (res == 1)
      {
        if (frame != null)
          frame.Continue = false;
      }
      else
      {
        string msg = "";
        switch (res)
        {
          // For example, -3 picks the missing-user message.
          case -1: msg = (string)Application.Current.Resources["Msg_ErrorDownloadingTour"]; break;
          case -2: msg = (string)Application.Current.Resources["Msg_ErrorTrainingDataWithoutTraining"]; break;
          case -3: msg = (string)Application.Current.Resources["Msg_ErrorTrainingDataWithoutUser"]; break;
          case -4: msg = (string)Application.Current.Resources["Msg_ErrorCreatingMemoryDB"]; break;
          case -5: msg = (string)Application.Current.Resources["Msg_ErrorFileFormat"]; break;
          case -6: msg = (string)Application.Current.Resources["Msg_ErrorDownloadingTraining"]; break;
          // For -7, -8 and unlisted codes the message stays empty, so no error box appears and the
          // dialog stays open.
          case -7: msg = ""; break;
          case -8: msg = ""; break;
          default: break;
        }
        if (msg != "")
        {
          MessageBoxControl.ShowError(string.Format((string)Application.Current.Resources["Msg_ErrorImportingTrainingData"], msg));
        }
      }
    }

    private void btCancel_Click(object sender, RoutedEventArgs e)
    {
      if (frame != null)
        frame.Continue = false;
    }
  }
}
