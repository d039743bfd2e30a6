/*
 * A modal dialog for editing the list of camera positions, with a live preview of the selected
 * one. showCameraOptions copies the configured positions into camPos, moves the animation's map
 * view into this control and pushes a nested dispatcher frame that blocks until a close button
 * ends it. Afterwards it writes camPos back into the configuration and restores the animation
 * state it saved. While the frame runs, selecting a list entry loads it into the fields via
 * loadCamera, and every field change writes back through saveCamera and updates the preview.
 */
using GARVATRO.DataModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GARVATRO
{
	/// <summary>
	/// Interaction logic for CameraConfig.xaml
	/// </summary>
	public partial class CameraConfig : UserControl
	{
		Button btClose2;
		TextBlock tbCaption;
		Border bCaptionBorder;
		/// <summary>
		/// Non-null only while showCameraOptions is waiting; setting its Continue to false ends the
		/// wait.
		/// </summary>
		DispatcherFrame frame;
		List<CameraPosition> camPos = new List<CameraPosition>();
		/// <summary>
		/// Index into camPos of the entry being edited; -1 means none, which disables the edit
		/// fields.
		/// </summary>
		int selectedCamera = -1;
		/// <summary>
		/// Set while loadCamera fills the fields, so change events those writes raise do not call
		/// saveCamera with half-loaded values.
		/// </summary>
		bool inLoadCamera = false;

		public CameraConfig()
		{
			InitializeComponent();
			Loaded += CameraConfig_Loaded;
		}

		private void CameraConfig_Loaded(object sender, RoutedEventArgs e)
		{
			// ItemsSource is the plain List, which raises no change notifications, so each edit of
			// camPos is followed by Items.Refresh.
			lbCameras.ItemsSource = camPos;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			btClose2 = (Button)GetTemplateChild("PART_CloseButton");
			btClose2.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            // The caption is looked up by resource key on each template application.
            tbCaption.Text = GARVATROModel.GetResource("Caption_CameraConfig"); ;
			bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
		}

		private void BtClose_Click(object sender, RoutedEventArgs e)
		{
			// The null check makes a click a no-op when no dialog frame is running.
			if (frame != null)
				frame.Continue = false;
		}

		// Einstellung der Kameraposition
		public static void showCameraOptions()
		{
			// With neither a 3D nor a 2D map there is nothing to preview, so the dialog is not
			// shown.
			if (GARVATROModel.Instance.AnimationControl.Map3D == null && GARVATROModel.Instance.AnimationControl.Map2D == null) return;

			CameraConfig camConfig = GARVATROModel.Instance.CameraConfigControl;

			GARVATROModel.Instance.showModal(camConfig, false);

			// Saves the animation settings this dialog overrides, so they can be restored once the
			// frame ends.
			Visibility tmpUserVis = GARVATROModel.Instance.AnimationControl.CurrentUserVisibility;
			Visibility tmpCamVis = GARVATROModel.Instance.AnimationControl.CurrentCameraVisibility;
			Visibility tmpCompassVis = GARVATROModel.Instance.AnimationControl.compass.Visibility;
			Grid tmpParentGrid = GARVATROModel.Instance.AnimationControl.ParentGrid;
			UIElement tmpActiveControl = GARVATROModel.Instance.AnimationControl.ActiveControl;

			// Redirects the map view into the dialog's grid, and prefers the 3D map when both maps
			// exist.
			GARVATROModel.Instance.AnimationControl.ParentGrid = camConfig.gridAnimation;
			if (GARVATROModel.Instance.AnimationControl.Map3D != null)
			{
				GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map3D;
			}
			else
			{
				GARVATROModel.Instance.AnimationControl.ActiveControl = GARVATROModel.Instance.AnimationControl.Map2D;
			}
			GARVATROModel.Instance.AnimationControl.StopPositionUpdate = true;
			GARVATROModel.Instance.AnimationControl.CurrentCameraVisibility = Visibility.Collapsed;
			GARVATROModel.Instance.AnimationControl.CurrentUserVisibility = Visibility.Collapsed;
			GARVATROModel.Instance.AnimationControl.DeviceTextVisibility = Visibility.Collapsed;
			GARVATROModel.Instance.AnimationControl.compass.Visibility = Visibility.Hidden;
			
			// Edits go to a working copy; the configuration list is replaced only after the dialog
			// closes.
			camConfig.camPos.Clear();
			camConfig.camPos.AddRange(GARVATROModel.Instance.Configuration.CameraPositions);
			camConfig.lbCameras.Items.Refresh();

			// Warten bis der Dialog geschlossen wird...
			camConfig.frame = new DispatcherFrame(true);
			// Blocks here while still processing UI events, until BtClose_Click or btClose_Click
			// sets Continue to false.
			Dispatcher.PushFrame(camConfig.frame);

			GARVATROModel.Instance.removeModal(camConfig, false);
			camConfig.frame = null;

			// Clearing and refilling the list puts additions, deletions and reorders from the
			// dialog into the configuration.
			GARVATROModel.Instance.Configuration.CameraPositions.Clear();
			GARVATROModel.Instance.Configuration.CameraPositions.AddRange(camConfig.camPos);

			GARVATROModel.Instance.AnimationControl.ParentGrid = tmpParentGrid;
			GARVATROModel.Instance.AnimationControl.ActiveControl = tmpActiveControl;
			GARVATROModel.Instance.AnimationControl.StopPositionUpdate = false;
			GARVATROModel.Instance.AnimationControl.CurrentCameraVisibility = tmpCamVis;
			GARVATROModel.Instance.AnimationControl.CurrentUserVisibility = tmpUserVis;
			GARVATROModel.Instance.AnimationControl.DeviceTextVisibility = Visibility.Visible;
			GARVATROModel.Instance.AnimationControl.compass.Visibility = tmpCompassVis;
		}

		// Kameraposition aus Liste wählen
		private void lbCameras_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Setting SelectedIndex in code also lands here, so the delete, default and new
			// buttons reload the fields through it.
			selectedCamera = lbCameras.SelectedIndex;
			loadCamera();
		}

		// Kameraposition in die Eingabefelder laden
		private void loadCamera()
		{
			// Guards against re-entry from change events raised while the fields are being filled.
			if (inLoadCamera) return;
			inLoadCamera = true;
			if (selectedCamera > -1 && selectedCamera < camPos.Count)
			{
				CameraPosition cam = camPos[selectedCamera];
				gridSelectedCam.IsEnabled = true;
				tbName.Text = cam.Name;
				cbEgo.IsChecked = cam.IsEgo;
				cbUseMap2D.IsChecked = cam.UseMap2D;
				if (cam.IsEgo)
				{
					// The slider range is set before its value, because a value outside the old
					// range would be coerced. For example, a non-ego height of 700 would become
					// 250 under the ego maximum.
					slHeight.Minimum = 5;
					slHeight.Maximum = 250;
					slHeight.SmallChange = 1;
					slHeight.LargeChange = 10;
				}
				else
				{
					slHeight.Minimum = 10;
					slHeight.Maximum = 10000;
					slHeight.SmallChange = 10;
					slHeight.LargeChange = 100;
				}
				slDistance.Value = cam.Distance;
				slHeight.Value = cam.Height;
				slZoom.Value = cam.ZoomLevel;
				slAngle.Value = cam.Angle;
				slPitch.Value = cam.Pitch;
				cbInDriveDirection.IsChecked = cam.InDriveDirection;
				// The preview gets ZoomLevel as its first argument for 2D cameras and Height
				// otherwise.
				GARVATROModel.Instance.AnimationControl.SetConfigCamPosition(cam.UseMap2D ? cam.ZoomLevel : cam.Height, cam.Distance, cam.Angle, cam.Pitch, cam.IsEgo, cam.UseMap2D, cam.InDriveDirection);
			}
			else
			{
				// With no valid selection, only the name and ego fields are reset; the sliders
				// keep their last values.
				gridSelectedCam.IsEnabled = false;
				tbName.Text = "";
				cbEgo.IsChecked = false;
			}
			inLoadCamera = false;
		}

		// Kameraposition aus den Eingabefeldern speichern
		private void saveCamera()
		{
			// Change events fire while the control is still being built and while loadCamera runs;
			// neither may write into an entry.
			if (!IsLoaded || inLoadCamera) return;
			if (selectedCamera > -1 && selectedCamera < camPos.Count)
			{
				CameraPosition cam = camPos[selectedCamera];
				cam.Name = tbName.Text;
				cam.IsEgo = cbEgo.IsChecked.Value;
				cam.UseMap2D = cbUseMap2D.IsChecked.Value;
				if (cam.IsEgo)
				{
					// The new range is applied before slHeight.Value is read, so switching to ego
					// clamps the height. For example, a height of 700 is stored as 250.
					slHeight.Minimum = 5;
					slHeight.Maximum = 250;
					slHeight.SmallChange = 1;
					slHeight.LargeChange = 10;
				}
				else
				{
					slHeight.Minimum = 10;
					slHeight.Maximum = 10000;
					slHeight.SmallChange = 10;
					slHeight.LargeChange = 100;
				}
				cam.Distance = slDistance.Value;
				// Only the value for the active map type is stored; the other keeps what it had.
				if (cam.UseMap2D)
				{
					cam.ZoomLevel = (int)Math.Round(slZoom.Value);
				}
				else
				{
					cam.Height = slHeight.Value;
				}
				cam.Angle = slAngle.Value;
				cam.Pitch = slPitch.Value;
				cam.InDriveDirection = cbInDriveDirection.IsChecked.Value;
				
				camPos[selectedCamera] = cam;
				int old = selectedCamera;
				// Items.Refresh disturbs the list selection and the text caret, so both are saved
				// and restored so that typing in the name continues in place.
				int oldPos = tbName.CaretIndex;
				lbCameras.Items.Refresh();
				lbCameras.SelectedIndex = old;
				tbName.CaretIndex = oldPos;
				GARVATROModel.Instance.AnimationControl.SetConfigCamPosition(cam.UseMap2D ? cam.ZoomLevel : cam.Height, cam.Distance, cam.Angle, cam.Pitch, cam.IsEgo, cam.UseMap2D, cam.InDriveDirection);
			}
		}
		
		// Kameraposition Namensänderung: sofort speichern
		private void tbName_TextChanged(object sender, TextChangedEventArgs e)
		{
			saveCamera();
		}

		// Kameraposition Ego-Checkbox ändern: sofort speichern
		private void cbEgo_Checked(object sender, RoutedEventArgs e)
		{
			saveCamera();
		}

		// Kameraposition Checkbox ändern: sofort speichern
		private void cbEgo_Unchecked(object sender, RoutedEventArgs e)
		{
			saveCamera();
		}

		// Kameraposition Distance-Änderung: sofort speichern
		private void slDistance_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			saveCamera();
		}

		// Kameraposition Height-Änderung: sofort speichern
		private void slHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			saveCamera();
		}

		// Kameraposition Angle-Änderung: sofort speichern
		private void slAngle_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			saveCamera();
		}

		// Kameraposition Pitch-Änderung: sofort speichern
		private void slPitch_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			saveCamera();
		}

		// Kameraposition löschen
		private void btDelete_Click(object sender, RoutedEventArgs e)
		{
			if (selectedCamera > -1 && selectedCamera < camPos.Count)
			{
				// Clearing the selection afterwards disables the edit fields through
				// SelectionChanged and loadCamera.
				camPos.RemoveAt(selectedCamera);
				selectedCamera = -1;
				lbCameras.Items.Refresh();
				lbCameras.SelectedIndex = -1;
			}
		}

		// Dialog schließen
		private void btClose_Click(object sender, RoutedEventArgs e)
		{
			// Same effect as BtClose_Click: it releases the wait in showCameraOptions.
			if (frame != null)
				frame.Continue = false;
		}

		// Default-Kamerapositionen wiederherstellen
		private void btDefaultCams_Click(object sender, RoutedEventArgs e)
		{
			// Replaces the whole list with five presets; the last is an ego camera with a low
			// height and a slight downward pitch.
			camPos.Clear();

			CameraPosition tmp = new CameraPosition();
			tmp.Name = (string)Application.Current.Resources["CameraName_1"];
			tmp.Angle = 0;
			tmp.Distance = 300;
			tmp.Height = 100;
			camPos.Add(tmp);
			tmp = new CameraPosition();
			tmp.Name = (string)Application.Current.Resources["CameraName_2"];
			tmp.Angle = 270;
			tmp.Distance = 300;
			tmp.Height = 100;
			camPos.Add(tmp);
			tmp = new CameraPosition();
			tmp.Name = (string)Application.Current.Resources["CameraName_3"];
			tmp.Angle = 45;
			tmp.Distance = 1000;
			tmp.Height = 700;
			camPos.Add(tmp);
			tmp = new CameraPosition();
			tmp.Name = (string)Application.Current.Resources["CameraName_4"];
			tmp.Angle = 0;
			tmp.Distance = 70;
			tmp.Height = 20;
			camPos.Add(tmp);
			tmp = new CameraPosition();
			tmp.Name = (string)Application.Current.Resources["CameraName_Ego"];
			tmp.IsEgo = true;
			tmp.Height = 8;
			tmp.Angle = 0;
			tmp.Pitch = -10;
			camPos.Add(tmp);

			// Clearing the selection leaves nothing loaded, so no preset is previewed until one is
			// picked.
			lbCameras.Items.Refresh();
			selectedCamera = -1;
			lbCameras.SelectedIndex = -1;
		}

		// Kameraposition neu anlegen
		private void btNewCam_Click(object sender, RoutedEventArgs e)
		{
			// Sets every field, including a ZoomLevel of 16, so the entry is complete whichever
			// map type is chosen later.
			CameraPosition tmp = new CameraPosition();
			tmp.Name = (string)Application.Current.Resources["CameraName_NewCam"];
			tmp.IsEgo = false;
			tmp.UseMap2D = false;
			tmp.InDriveDirection = false;
			tmp.Distance = 300;
			tmp.Height = 250;
			tmp.Angle = 0;
			tmp.Pitch = 0;
            tmp.ZoomLevel = 16;
			camPos.Add(tmp);
			lbCameras.Items.Refresh();
			// Selecting the appended last entry afterwards raises SelectionChanged, which loads it
			// into the fields and the preview.
			selectedCamera = -1;
			lbCameras.SelectedIndex = camPos.Count - 1;
		}

		// Kameraposition Checkbox ändern: sofort speichern
		private void cbUseMap2D_Checked(object sender, RoutedEventArgs e)
		{
			saveCamera();
		}

		// Kameraposition Checkbox ändern: sofort speichern
		private void cbUseMap2D_Unchecked(object sender, RoutedEventArgs e)
		{
			saveCamera();
		}

		// Kameraposition Checkbox ändern: sofort speichern
		private void cbInDriveDirection_Checked(object sender, RoutedEventArgs e)
		{
			saveCamera();
		}

		// Kameraposition Checkbox ändern: sofort speichern
		private void cbInDriveDirection_Unchecked(object sender, RoutedEventArgs e)
		{
			saveCamera();
		}

		// Kameraposition Zoom-Änderung: sofort speichern
		private void slZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			saveCamera();
		}
	}
}
