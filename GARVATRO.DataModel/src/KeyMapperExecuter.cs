/*
 * Holds one named set of panel-button symbol mappings and the press state of each button, and
 * passes device button events on to subscribers. Instances share a KeyMapper: setActive makes this
 * one the mapper's ActiveObject and remembers the one it replaced, and setInactive puts that one
 * back. setSymbols and setControllerSymbols store values locally every time, but write them into
 * the mapper only while this instance is active. The internal exec methods record each report
 * (press flag, handle, new-event flag, counter) and then raise the matching event, and the
 * PressedTime properties work out hold duration from that recorded state.
 */
using System;
using GARVATRO.Device;
using static GARVATRO.Device.Common;

namespace GARVATRO.DataModel
{
	public class KeyMapperExecuter
	{
		/// <summary>
		/// The executer that was the mapper's ActiveObject when setActive last switched to this
		/// one; setInactive restores it. Only one level is kept, and it may be null.
		/// </summary>
		KeyMapperExecuter _prevExecuter=null;


		/// <summary>
		/// Tick stamps taken by the exec methods when a press arrives with handle 0. The
		/// PressedTime properties use them only while the stored handle is 0.
		/// </summary>
		long startLeft;
		long startRight;
		long startUp;
		long startDown;
		long startMinus;
		long startPlus;
#pragma warning disable 414
		/// <summary>
		/// Last handle reported per button. When it is nonzero, the PressedTime properties ask
		/// DeviceFactory for the press start instead of using the local stamp.
		/// </summary>
		int handleLeft;
		int handleRight;
		int handleUp;
		int handleDown;
		int handleMinus;
		int handlePlus;
#pragma warning restore 414
		/// <summary>
		/// Last new-event flag and counter reported per button. Each exec call overwrites them, on
		/// release as well as on press.
		/// </summary>
		bool newLeft;
		bool newRight;
		bool newUp;
		bool newDown;
		bool newMinus;
		bool newPlus;
		int counterLeft;
		int counterRight;
		int counterUp;
		int counterDown;
		int counterMinus;
		int counterPlus;
		/// <summary>
		/// When true, controller events run synchronously on the calling thread. Button events are
		/// always sent through the main-thread helper.
		/// </summary>
		bool _callDirect=false;

		public KeyMapperExecuter (KeyMapper mapper, string name)
		{
			_prevExecuter = null;
			this._name = name;
			_mapper = mapper;
			// Every symbol starts at the enum's zero value and both plus and minus flags start
			// false until the set methods assign them.
			_downSymbol = (KeySymbols)0;
			_upSymbol = (KeySymbols)0;
			_leftSymbol = (KeySymbols)0;
			_rightSymbol = (KeySymbols)0;
			_backSymbol = (KeySymbols)0;
			_infoSymbol = (KeySymbols)0;
			_okSymbol = (KeySymbols)0;
			_wheelRightSymbol = (KeySymbols)0;
			_wheelLeftSymbol = (KeySymbols)0;
			_plusActive = false;
			_minusActive = false;
		}


		public void setActive()
		{
			// Without this guard, activating twice would save this instance as its own
			// predecessor, and setInactive would then leave it active.
			if (this != _mapper.ActiveObject)
			{
				_prevExecuter = _mapper.ActiveObject;
				_mapper.ActiveObject = this;
			}
		}

		public bool Active
		{
			get { return _mapper.ActiveObject == this; }
		}

		public string Name{
			get { return _name;}
		}

		public void setInactive()
		{
			// Does nothing if another executer has become active since, so the fallback is not
			// overwritten.
			if (Active)
			{
				_mapper.ActiveObject = _prevExecuter;
			}
		}



		/// <summary>
		/// Returns elapsed DateTime ticks (100 ns each) since the press began. For example, a press
		/// stamped at 1,000,000 with handle 0 and read at 6,000,000 gives 5,000,000, which is 0.5
		/// s. startLeft is not reset on release, so after release the value keeps counting from the
		/// last press.
		/// </summary>
		public long PressedTimeLeft
		{
			get 
			{ 
				if (handleLeft == 0)return DateTime.Now.Ticks - startLeft;
				return DateTime.Now.Ticks - DeviceFactory.Instance.getButtonPressStarts(handleLeft, PanelKey.pkLeft);
			}
		}

		/// <summary>
		/// Uses the same local-stamp or device-lookup choice as PressedTimeLeft, keyed by pkRight.
		/// </summary>
		public long PressedTimeRight
		{
			get 
			{ 
				if (handleRight == 0)return DateTime.Now.Ticks - startRight;
				return DateTime.Now.Ticks - DeviceFactory.Instance.getButtonPressStarts(handleRight, PanelKey.pkRight);

			}
		}

		public long PressedTimeDown
		{
			get 
			{ 
				if (handleDown == 0)return DateTime.Now.Ticks - startDown;
				return DateTime.Now.Ticks - DeviceFactory.Instance.getButtonPressStarts(handleDown, PanelKey.pkDown);
			}
		}

		public long PressedTimeUp
		{
			get 
			{ 
				if (handleUp == 0)return DateTime.Now.Ticks - startUp;
				return DateTime.Now.Ticks - DeviceFactory.Instance.getButtonPressStarts(handleUp, PanelKey.pkUp);
			}
		}

		public long PressedTimePlus
		{
			get 
			{ 
				if (handlePlus == 0)return DateTime.Now.Ticks - startPlus;
				return DateTime.Now.Ticks - DeviceFactory.Instance.getButtonPressStarts(handlePlus, PanelKey.pkPlus);
			}
		}

		public long PressedTimeMinus
		{
			get 
			{ 
				if (handleMinus == 0)return DateTime.Now.Ticks - startMinus;
				return DateTime.Now.Ticks - DeviceFactory.Instance.getButtonPressStarts(handleMinus, PanelKey.pkMinus);
			}
		}

		public int HandleLeft
		{
			get {return handleLeft;}
		}

		public int HandleRight
		{
			get {return handleRight;}
		}

		public int HandleDown
		{
			get {return handleDown;}
		}

		public int HandleUp
		{
			get {return handleUp;}
		}

		public int HandleMinus
		{
			get {return handleMinus;}
		}

		public int HandlePlus
		{
			get {return handlePlus;}
		}

		/// <summary>
		/// Each event is stored in a private delegate field so the exec methods can test it for
		/// null and pass it to the main-thread helper.
		/// </summary>
		public event ButtonPressEvent ButtonLeftPressed
		{
			add
			{
				_ButtonLeftPressed += value;
			}
			remove
			{
				_ButtonLeftPressed -= value;
			}
		}

		public event ButtonPressEvent ButtonRightPressed
		{
			add
			{
				_ButtonRightPressed += value;
			}
			remove
			{
				_ButtonRightPressed -= value;
			}
		}

		public event ButtonPressEvent ButtonUpPressed
		{
			add
			{
				_ButtonUpPressed += value;
			}
			remove
			{
				_ButtonUpPressed -= value;
			}
		}

		public event ButtonPressEvent ButtonDownPressed
		{
			add
			{
				_ButtonDownPressed += value;
			}
			remove
			{
				_ButtonDownPressed -= value;
			}
		}

		public event ButtonPressEvent ButtonMinusPressed
		{
			add
			{
				_ButtonMinusPressed += value;
			}
			remove
			{
				_ButtonMinusPressed -= value;
			}
		}

		public event ButtonPressEvent ButtonPlusPressed
		{
			add
			{
				_ButtonPlusPressed += value;
			}
			remove
			{
				_ButtonPlusPressed -= value;
			}
		}

		public event DeviceControllerEvent OnControllerEvent
		{
			add
			{
				_controllerEvent += value;
			}
			remove
			{
				_controllerEvent -= value;
			}
		}

		/// <summary>
		/// The mapper is updated only while this instance is active, but the local copy is always
		/// kept. setActive does not push these stored values into the mapper.
		/// </summary>
		public void setSymbols(KeySymbols left, KeySymbols right, KeySymbols down, KeySymbols up, bool minus, bool plus)
		{
			if (Active)
			{
				_mapper.SymbolDown = down;
				_mapper.SymbolLeft = left;
				_mapper.SymbolRight = right;
				_mapper.SymbolUp = up;
				_mapper.MinusActive = minus;
				_mapper.PlusActive = plus;
			}
			_downSymbol = down;
			_leftSymbol = left;
			_upSymbol = up;
			_rightSymbol = right;
			_plusActive = plus;
			_minusActive = minus;
		}


		/// <summary>
		/// Works like setSymbols for the controller keys. The plus and minus flags are not touched
		/// here.
		/// </summary>
		public void setControllerSymbols(KeySymbols back, KeySymbols info, KeySymbols ok, KeySymbols wheelRight, KeySymbols wheelLeft)
		{
			if (Active)
			{
				_mapper.SymbolBack = back;
				_mapper.SymbolInfo = info;
				_mapper.SymbolOK = ok;
				_mapper.SymbolWheelRight = wheelRight;
				_mapper.SymbolWheelLeft = wheelLeft;
			}
			_backSymbol = back;
			_infoSymbol = info;
			_okSymbol = ok;
			_wheelRightSymbol = wheelRight;
			_wheelLeftSymbol = wheelLeft;
		}

		public KeySymbols SymbolLeft{
			get {return _leftSymbol;}
		}

		public KeySymbols SymbolUp{
			get {return _upSymbol;}
		}

		public KeySymbols SymbolRight{
			get {return _rightSymbol;}
		}

		public KeySymbols SymbolDown{
			get {return _downSymbol;}
		}

		public KeySymbols SymbolBack{
			get {return _backSymbol;}
		}

		public KeySymbols SymbolInfo{
			get {return _infoSymbol;}
		}

		public KeySymbols SymbolOK{
			get {return _okSymbol;}
		}

		public KeySymbols SymbolWheelRight{
			get {return _wheelRightSymbol;}
		}

		public KeySymbols SymbolWheelLeft{
			get {return _wheelLeftSymbol;}
		}



		public bool MinusActive
		{
			get {return _minusActive;}
		}

		public bool PlusActive
		{
			get {return _plusActive;}
		}

		public bool LeftNewEvent
		{
			get {return newLeft;}
		}

		public bool RightNewEvent
		{
			get {return newRight;}
		}

		public bool DownNewEvent
		{
			get {return newDown;}
		}

		public bool UpNewEvent
		{
			get {return newUp;}
		}

		public bool MinusNewEvent
		{
			get {return newMinus;}
		}

		public bool PlusNewEvent
		{
			get {return newPlus;}
		}

		public int LeftCounter
		{
			get {return counterLeft;}
		}

		public int RightCounter
		{
			get {return counterRight;}
		}

		public int UpCounter
		{
			get {return counterUp;}
		}

		public int DownCounter
		{
			get {return counterDown;}
		}

		public int MinusCounter
		{
			get {return counterMinus;}
		}

		public int PlusCounter
		{
			get {return counterPlus;}
		}


		public bool CallDirect
		{
			get {return _callDirect;}
			set {_callDirect = value;}
		}


		/// <summary>
		/// The shared mapper, whose ActiveObject decides which executer's symbols it holds.
		/// </summary>
		KeyMapper _mapper;
		string _name;
		KeySymbols _leftSymbol;
		KeySymbols _rightSymbol;
		KeySymbols _upSymbol;
		KeySymbols _downSymbol;
		KeySymbols _backSymbol;
		KeySymbols _infoSymbol;
		KeySymbols _okSymbol;
		KeySymbols _wheelRightSymbol;
		KeySymbols _wheelLeftSymbol;
		bool _minusActive=false;
		bool _plusActive=false;


		private ButtonPressEvent _ButtonLeftPressed;
		private ButtonPressEvent _ButtonRightPressed;
		private ButtonPressEvent _ButtonUpPressed;
		private ButtonPressEvent _ButtonDownPressed;
		private ButtonPressEvent _ButtonMinusPressed;
		private ButtonPressEvent _ButtonPlusPressed;
		private DeviceControllerEvent _controllerEvent;

		/// <summary>
		/// A start stamp is taken only for a press with handle 0, because a nonzero handle means
		/// DeviceFactory supplies the start. State is stored before the event check, so a report
		/// with counter 2 or 3 updates the properties but raises no event. For example, counter 1
		/// with press true notifies subscribers with true, while counter 2 only records the state.
		/// </summary>
		internal void execButtonLeft(bool press, int handle, bool newEvent, int counter)
		{
			if (press)
			{
				if (handle == 0)startLeft = DateTime.Now.Ticks;
			}
			handleLeft = handle;
			newLeft = newEvent;
			counterLeft = counter;
			if (_ButtonLeftPressed != null && counter != 2 && counter != 3)PELLERIX.CommonPCL.Helper.CallDelegateOnMainThread(_ButtonLeftPressed, new object[]{press});
		}

		/// <summary>
		/// Same steps as execButtonLeft, for the right button.
		/// </summary>
		internal void execButtonRight(bool press, int handle, bool newEvent, int counter)
		{
			if (press)if (handle == 0)startRight = DateTime.Now.Ticks;
			handleRight = handle;
			newRight = newEvent;
			counterRight = counter;
			if (_ButtonRightPressed != null && counter != 2 && counter != 3)PELLERIX.CommonPCL.Helper.CallDelegateOnMainThread(_ButtonRightPressed, new object[]{press});

		}

		/// <summary>
		/// Same steps as execButtonLeft, for the up button.
		/// </summary>
		internal void execButtonUp(bool press, int handle, bool newEvent, int counter)
		{
			if (press)if (handle == 0)startUp = DateTime.Now.Ticks;
			handleUp = handle;
			newUp = newEvent;
			counterUp = counter;
			if (_ButtonUpPressed != null && counter != 2 && counter != 3)PELLERIX.CommonPCL.Helper.CallDelegateOnMainThread(_ButtonUpPressed, new object[]{press});

		}

		/// <summary>
		/// Same steps as execButtonLeft, for the down button.
		/// </summary>
		internal void execButtonDown(bool press, int handle, bool newEvent, int counter)
		{
			if (press)if (handle == 0)startDown = DateTime.Now.Ticks;
			handleDown = handle;
			newDown = newEvent;
			counterDown = counter;
			if (_ButtonDownPressed != null && counter != 2 && counter != 3)PELLERIX.CommonPCL.Helper.CallDelegateOnMainThread(_ButtonDownPressed, new object[]{press});

		}

		/// <summary>
		/// Same steps as execButtonLeft, for the minus button.
		/// </summary>
		internal void execButtonMinus(bool press, int handle, bool newEvent, int counter)
		{
			if (press)if (handle == 0)startMinus = DateTime.Now.Ticks;
			handleMinus = handle;
			newMinus = newEvent;
			counterMinus = counter;
			if (_ButtonMinusPressed != null && counter != 2 && counter != 3)PELLERIX.CommonPCL.Helper.CallDelegateOnMainThread(_ButtonMinusPressed, new object[]{press});

		}

		/// <summary>
		/// Same steps as execButtonLeft, for the plus button.
		/// </summary>
		internal void execButtonPlus(bool press, int handle, bool newEvent, int counter)
		{
			if (press)if (handle == 0)startPlus = DateTime.Now.Ticks;
			handlePlus = handle;
			newPlus = newEvent;
			counterPlus = counter;
			if (_ButtonPlusPressed != null && counter != 2 && counter != 3)PELLERIX.CommonPCL.Helper.CallDelegateOnMainThread(_ButtonPlusPressed, new object[]{press});

		}

		/// <summary>
		/// Each subscriber in the invocation list is invoked on its own, either directly or through
		/// the main-thread helper depending on _callDirect. Arguments are passed as handle, key,
		/// state, which differs from this method's parameter order, so handlers must take the
		/// handle first. No state is recorded for controller keys.
		/// </summary>
		internal void execControllerEvent(ControllerKeys key, int handle, int state)
		{
			if (_controllerEvent != null)
				foreach (Delegate dlg in _controllerEvent.GetInvocationList())
				if (_callDirect)dlg.DynamicInvoke(new object[]{handle, key, state});
				else PELLERIX.CommonPCL.Helper.CallDelegateOnMainThread(dlg, new object[]{handle, key, state});
		}
	}
}
