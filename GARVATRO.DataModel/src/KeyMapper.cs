using System;
using GARVATRO.Device;
using PELLERIX.CommonPCL;
using static GARVATRO.Device.Common;

namespace GARVATRO.DataModel
{
	/// <summary>
	/// Hands the six panel keys (left, right, up, down, minus, plus) and the controller keys to the
	/// executer that owns the buttons (ActiveObject), whichever way they come in: from a device panel
	/// (DeviceFactory), the keyboard, the touch panel or the remote app. It also holds the symbols the
	/// owner shows for the keys.
	/// </summary>
	public class KeyMapper : PropertyNotifyBase
	{
		private KeyMapperExecuter _activeObject;

		private KeySymbols _symbolLeft;
		private KeySymbols _symbolRight;
		private KeySymbols _symbolUp;
		private KeySymbols _symbolDown;
		private KeySymbols _symbolBack;
		private KeySymbols _symbolInfo;
		private KeySymbols _symbolOK;
		private KeySymbols _symbolWheelRight;
		private KeySymbols _symbolWheelLeft;
		private bool _minusActive;
		private bool _plusActive;

		private bool _touchUp;
		private bool _touchDown;
		private bool _touchLeft;
		private bool _touchRight;

		// Counts the presses of one key while it is held (0 when released), like the device
		// panels do: the executer raises no event for the counts 2 and 3, which gives the repeat
		// its delay. Index: left, right, up, down, minus, plus.
		private int[] _counter = new int[6];

		public KeyMapper()
		{
			DeviceFactory.Instance.OnKeyPanel += new KeyPanelEvent(deviceKeyPanel);
			DeviceFactory.Instance.OnControllerEvent += new ControllerEvent(deviceController);
		}

		public KeyMapperExecuter ActiveObject
		{
			get { return _activeObject; }
			set
			{
				_activeObject = value;
				OnPropertyChanged("ActiveObject");
			}
		}

		public KeySymbols SymbolLeft { get { return _symbolLeft; } set { _symbolLeft = value; OnPropertyChanged("SymbolLeft"); } }
		public KeySymbols SymbolRight { get { return _symbolRight; } set { _symbolRight = value; OnPropertyChanged("SymbolRight"); } }
		public KeySymbols SymbolUp { get { return _symbolUp; } set { _symbolUp = value; OnPropertyChanged("SymbolUp"); } }
		public KeySymbols SymbolDown { get { return _symbolDown; } set { _symbolDown = value; OnPropertyChanged("SymbolDown"); } }
		public KeySymbols SymbolBack { get { return _symbolBack; } set { _symbolBack = value; OnPropertyChanged("SymbolBack"); } }
		public KeySymbols SymbolInfo { get { return _symbolInfo; } set { _symbolInfo = value; OnPropertyChanged("SymbolInfo"); } }
		public KeySymbols SymbolOK { get { return _symbolOK; } set { _symbolOK = value; OnPropertyChanged("SymbolOK"); } }
		public KeySymbols SymbolWheelRight { get { return _symbolWheelRight; } set { _symbolWheelRight = value; OnPropertyChanged("SymbolWheelRight"); } }
		public KeySymbols SymbolWheelLeft { get { return _symbolWheelLeft; } set { _symbolWheelLeft = value; OnPropertyChanged("SymbolWheelLeft"); } }
		public bool MinusActive { get { return _minusActive; } set { _minusActive = value; OnPropertyChanged("MinusActive"); } }
		public bool PlusActive { get { return _plusActive; } set { _plusActive = value; OnPropertyChanged("PlusActive"); } }

		/// <summary>
		/// True while the arrow of the touch panel is held.
		/// </summary>
		public bool TouchUp { get { return _touchUp; } }
		public bool TouchDown { get { return _touchDown; } }
		public bool TouchLeft { get { return _touchLeft; } }
		public bool TouchRight { get { return _touchRight; } }

		#region device panels

		/// <summary>
		/// Button numbers 1 to 6 of a panel are left, right, up, down, minus and plus.
		/// </summary>
		private void deviceKeyPanel(KeyPanelEventArgs args)
		{
			KeyMapperExecuter exec = _activeObject;
			if (exec == null)
				return;
			switch (args.ButtonNumber)
			{
				case 1: exec.execButtonLeft(args.ButtonState, args.Handle, args.NewEvent, args.Counter); break;
				case 2: exec.execButtonRight(args.ButtonState, args.Handle, args.NewEvent, args.Counter); break;
				case 3: exec.execButtonUp(args.ButtonState, args.Handle, args.NewEvent, args.Counter); break;
				case 4: exec.execButtonDown(args.ButtonState, args.Handle, args.NewEvent, args.Counter); break;
				case 5: exec.execButtonMinus(args.ButtonState, args.Handle, args.NewEvent, args.Counter); break;
				case 6: exec.execButtonPlus(args.ButtonState, args.Handle, args.NewEvent, args.Counter); break;
			}
		}

		private void deviceController(ControllerEventArgs args)
		{
			KeyMapperExecuter exec = _activeObject;
			if (exec != null)
				exec.execControllerEvent(args.Key, args.Handle, args.State);
		}

		#endregion

		#region keyboard, touch panel and remote app

		/// <summary>
		/// Passes one key of the given index (left, right, up, down, minus, plus) to the owner.
		/// Returns false when no executer owns the buttons.
		/// </summary>
		private bool exec(int index, bool press, int handle)
		{
			KeyMapperExecuter exec = _activeObject;
			if (exec == null)
				return false;
			_counter[index] = press ? _counter[index] + 1 : 0;
			bool newEvent = press && _counter[index] == 1;
			switch (index)
			{
				case 0: exec.execButtonLeft(press, handle, newEvent, _counter[index]); break;
				case 1: exec.execButtonRight(press, handle, newEvent, _counter[index]); break;
				case 2: exec.execButtonUp(press, handle, newEvent, _counter[index]); break;
				case 3: exec.execButtonDown(press, handle, newEvent, _counter[index]); break;
				case 4: exec.execButtonMinus(press, handle, newEvent, _counter[index]); break;
				case 5: exec.execButtonPlus(press, handle, newEvent, _counter[index]); break;
			}
			return true;
		}

		/// <summary>
		/// A key of the keyboard. A key the user configured (global) always goes to the owner;
		/// a default arrow key only when the owner shows a symbol for that direction. Returns true
		/// when the key was passed on.
		/// </summary>
		public bool keyboardLeft(bool press, bool global)
		{
			if (!global && (_activeObject == null || _activeObject.SymbolLeft == KeySymbols.ksNone))
				return false;
			return exec(0, press, 0);
		}

		public bool keyboardRight(bool press, bool global)
		{
			if (!global && (_activeObject == null || _activeObject.SymbolRight == KeySymbols.ksNone))
				return false;
			return exec(1, press, 0);
		}

		public bool keyboardUp(bool press, bool global)
		{
			if (!global && (_activeObject == null || _activeObject.SymbolUp == KeySymbols.ksNone))
				return false;
			return exec(2, press, 0);
		}

		public bool keyboardDown(bool press, bool global)
		{
			if (!global && (_activeObject == null || _activeObject.SymbolDown == KeySymbols.ksNone))
				return false;
			return exec(3, press, 0);
		}

		/// <summary>
		/// Minus and plus go to the owner only while it has them switched on.
		/// </summary>
		public bool keyboardMinus(bool press)
		{
			if (_activeObject == null || !_activeObject.MinusActive)
				return false;
			return exec(4, press, 0);
		}

		public bool keyboardPlus(bool press)
		{
			if (_activeObject == null || !_activeObject.PlusActive)
				return false;
			return exec(5, press, 0);
		}

		public void touchLeft(bool press)
		{
			_touchLeft = press;
			exec(0, press, 0);
		}

		public void touchRight(bool press)
		{
			_touchRight = press;
			exec(1, press, 0);
		}

		public void touchUp(bool press)
		{
			_touchUp = press;
			exec(2, press, 0);
		}

		public void touchDown(bool press)
		{
			_touchDown = press;
			exec(3, press, 0);
		}

		public void touchMinus(bool press)
		{
			exec(4, press, 0);
		}

		public void touchPlus(bool press)
		{
			exec(5, press, 0);
		}

		/// <summary>
		/// A panel command of the remote app, with the device handle the app is bound to (0 when
		/// none; a handle makes PressedTime ask the device for the press start).
		/// </summary>
		public void remoteLeft(bool press, int handle)
		{
			exec(0, press, handle);
		}

		public void remoteRight(bool press, int handle)
		{
			exec(1, press, handle);
		}

		public void remoteUp(bool press, int handle)
		{
			exec(2, press, handle);
		}

		public void remoteDown(bool press, int handle)
		{
			exec(3, press, handle);
		}

		public void remoteMinus(bool press, int handle)
		{
			exec(4, press, handle);
		}

		public void remotePlus(bool press, int handle)
		{
			exec(5, press, handle);
		}

		#endregion
	}
}
