/*
 * Connects this panel to the shared key mapper. The constructor registers a KeyMapperExecuter
 * named "TextModus" with only the menu symbol set, and routes both controller keys and the down
 * button into the training menu's action. SetPanelActive and SetPanelInactive switch the executer
 * and the remote menu together.
 */
using System.Windows;
using System.Windows.Controls;
using GARVATRO.DataModel;

namespace GARVATRO
{
	public partial class TextModus : UserControl
	{
		KeyMapperExecuter keyExec;

		public TextModus()
		{
			InitializeComponent();

			keyExec = new KeyMapperExecuter(GARVATROModel.Instance.DataModel.KeyPanelMapper, "TextModus");
			keyExec.setSymbols(Device.Common.KeySymbols.None, Device.Common.KeySymbols.None, Device.Common.KeySymbols.ksMENU, Device.Common.KeySymbols.None, false, false);
			keyExec.setControllerSymbols(Device.Common.KeySymbols.None, Device.Common.KeySymbols.None, Device.Common.KeySymbols.ksMENU, Device.Common.KeySymbols.None, Device.Common.KeySymbols.None);
			keyExec.ButtonDownPressed += new ButtonPressEvent(keyExec_ButtonDownPressed);
			keyExec.OnControllerEvent += new DeviceControllerEvent(keyExec_OnControllerEvent);
		}

		public void SetPanelActive()
		{
			keyExec.setActive();
			PanelMenu.setRemoteTrainingMenu();
		}

		public void SetPanelInactive()
		{
			keyExec.setInactive();
			PanelMenu.clearRemoteMenu();
		}

		private void keyExec_OnControllerEvent(int handle, Device.ControllerKeys key, int state)
		{
			// A state of 0 is ignored. Ok and Info share one path, which runs the menu action only
			// when showTrainingMenu returns true.
			if (state != 0)
				switch (key)
				{
					case Device.ControllerKeys.ckOk:
					case Device.ControllerKeys.ckInfo:
						if (PanelMenu.showTrainingMenu())
							GARVATROModel.Instance.PanelMenuControl.executeAction();
						break;
				}
		}

		private void keyExec_ButtonDownPressed(bool press)
		{
			// Runs only when press is false, which is the release event, and only if
			// showTrainingMenu returns true.
			if (!press && PanelMenu.showTrainingMenu())
				GARVATROModel.Instance.PanelMenuControl.executeAction();
		}
	}
}
