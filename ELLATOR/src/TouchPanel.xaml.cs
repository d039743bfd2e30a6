/*
 * On-screen touch controls that pass taps to the shared key mapper, the training controller and
 * the main controller, and that hide when left alone. Each direction button sets a touch state to
 * true and stamps a static click time. A 100 ms dispatcher timer sends the release for each
 * direction once 0.25 s pass without a new click. The same timer collapses the panel 10 s after
 * showPanel unless the mouse is over it. Plus and minus send press and release together. The
 * dependency properties expose boolean flags for XAML binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GARVATRO
{
	public partial class TouchPanel : UserControl
	{
		/// <summary>
		/// Each flag defaults to false. The shown code only reaches them through the CLR wrappers
		/// below and never reads them itself.
		/// </summary>
		public static readonly DependencyProperty ButtonLeftProperty = DependencyProperty.Register("ButtonLeft",typeof(bool),typeof(TouchPanel),new PropertyMetadata(false));
		public static readonly DependencyProperty ButtonRightProperty = DependencyProperty.Register("ButtonRight",typeof(bool),typeof(TouchPanel),new PropertyMetadata(false));
		public static readonly DependencyProperty ButtonDownProperty = DependencyProperty.Register("ButtonDown",typeof(bool),typeof(TouchPanel),new PropertyMetadata(false));
		public static readonly DependencyProperty ButtonUpProperty = DependencyProperty.Register("ButtonUp",typeof(bool),typeof(TouchPanel),new PropertyMetadata(false));
		public static readonly DependencyProperty ButtonMinusProperty = DependencyProperty.Register("ButtonMinus",typeof(bool),typeof(TouchPanel),new PropertyMetadata(false));
		public static readonly DependencyProperty ButtonPlusProperty = DependencyProperty.Register("ButtonPlus", typeof(bool), typeof(TouchPanel), new PropertyMetadata(false));
		public static readonly DependencyProperty ButtonMinusActiveProperty = DependencyProperty.Register("ButtonMinusActive",typeof(bool),typeof(TouchPanel),new PropertyMetadata(false));
		public static readonly DependencyProperty ButtonPlusActiveProperty = DependencyProperty.Register("ButtonPlusActive", typeof(bool), typeof(TouchPanel), new PropertyMetadata(false));
		public static readonly DependencyProperty ButtonPageUpProperty = DependencyProperty.Register("ButtonPageUp", typeof(bool), typeof(TouchPanel), new PropertyMetadata(false));
		public static readonly DependencyProperty ButtonPageDownProperty = DependencyProperty.Register("ButtonPageDown", typeof(bool), typeof(TouchPanel), new PropertyMetadata(false));
		public static readonly DependencyProperty ButtonFProperty = DependencyProperty.Register("ButtonF", typeof(bool), typeof(TouchPanel), new PropertyMetadata(false));

		/// <summary>
		/// Start of the current visible period. showPanel resets it, and onTimer measures the
		/// auto-hide delay from it.
		/// </summary>
		DateTime visibleTime = DateTime.Now;

		DispatcherTimer timer;

		public TouchPanel()
		{
			InitializeComponent();

			// Input priority and this control's own dispatcher run the callback on the UI thread,
			// where Visibility and IsMouseOver can be read and set.
			timer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Input, new EventHandler(onTimer), this.Dispatcher);
		}

		private void onTimer(object sender, EventArgs e)
		{
			// Exceptions from the model calls are swallowed so that the tick handler never throws
			// into the dispatcher.
			try
			{
				// Hovering blocks hiding but does not reset visibleTime. If the pointer stays over
				// the panel for 30 s, the panel collapses on the first tick after the pointer
				// leaves.
				if (Visibility == Visibility.Visible && IsMouseOver == false)
				{
					if ((DateTime.Now - visibleTime).TotalSeconds > 10)
						Visibility = Visibility.Collapsed;
				}
				// 2,500,000 ticks of 100 ns each is 0.25 s. A direction is released only while the
				// mapper still reports it as touched, so touchUp(false) is sent once per press.
				// Example: a click at t = 0 is released on the first tick after 0.25 s, close to t
				// = 0.3 s.
				if (DateTime.Now.Ticks - lastUpClickEvent > 2500000 && GARVATROModel.Instance.DataModel.KeyPanelMapper.TouchUp)
					GARVATROModel.Instance.DataModel.KeyPanelMapper.touchUp(false);
				if (DateTime.Now.Ticks - lastDownClickEvent > 2500000 && GARVATROModel.Instance.DataModel.KeyPanelMapper.TouchDown)
					GARVATROModel.Instance.DataModel.KeyPanelMapper.touchDown(false);
				if (DateTime.Now.Ticks - lastLeftClickEvent > 2500000 && GARVATROModel.Instance.DataModel.KeyPanelMapper.TouchLeft)
					GARVATROModel.Instance.DataModel.KeyPanelMapper.touchLeft(false);
				if (DateTime.Now.Ticks - lastRightClickEvent > 2500000 && GARVATROModel.Instance.DataModel.KeyPanelMapper.TouchRight)
					GARVATROModel.Instance.DataModel.KeyPanelMapper.touchRight(false);
			}
			catch (Exception)
			{
				
			}
		}

		public bool ButtonLeft
		{
			get { return (bool)GetValue(ButtonLeftProperty); }
			set { SetValue(ButtonLeftProperty, value); }
		}

		public bool ButtonRight
		{
			get { return (bool)GetValue(ButtonRightProperty); }
			set { SetValue(ButtonRightProperty, value); }
		}

		public bool ButtonDown
		{
			get { return (bool)GetValue(ButtonDownProperty); }
			set { SetValue(ButtonDownProperty, value); }
		}

		public bool ButtonUp
		{
			get { return (bool)GetValue(ButtonUpProperty); }
			set { SetValue(ButtonUpProperty, value); }
		}

		public bool ButtonMinus
		{
			get { return (bool)GetValue(ButtonMinusProperty); }
			set { SetValue(ButtonMinusProperty, value); }
		}

		public bool ButtonPlus
		{
			get { return (bool)GetValue(ButtonPlusProperty); }
			set { SetValue(ButtonPlusProperty, value); }
		}

		public bool ButtonMinusActive
		{
			get { return (bool)GetValue(ButtonMinusActiveProperty); }
			set { SetValue(ButtonMinusActiveProperty, value); }
		}

		public bool ButtonPlusActive
		{
			get { return (bool)GetValue(ButtonPlusActiveProperty); }
			set { SetValue(ButtonPlusActiveProperty, value); }
		}

		public bool ButtonPageUp
		{
			get { return (bool)GetValue(ButtonPageUpProperty); }
			set { SetValue(ButtonPageUpProperty, value); }
		}

		public bool ButtonPageDown
		{
			get { return (bool)GetValue(ButtonPageDownProperty); }
			set { SetValue(ButtonPageDownProperty, value); }
		}

		public bool ButtonF
		{
			get { return (bool)GetValue(ButtonFProperty); }
			set { SetValue(ButtonFProperty, value); }
		}

		/// <summary>
		/// Makes the panel visible and restarts the 10 s idle window that onTimer checks.
		/// </summary>
		public void showPanel()
		{
			Visibility = Visibility.Visible;
			visibleTime = DateTime.Now;
		}

		#region Eventhandler

		/// <summary>
		/// The page buttons go to the training controller's scale key handlers, not to the key
		/// mapper.
		/// </summary>
		private void btPageDown_Click(object sender, RoutedEventArgs e)
		{
			GARVATROModel.Instance.TrainingController.ScaleDownKeyPress();
		}

		private void btPageUp_Click(object sender, RoutedEventArgs e)
		{
			GARVATROModel.Instance.TrainingController.ScaleUpKeyPress();
		}

		private void btButtonF_Click(object sender, RoutedEventArgs e)
		{
			GARVATROModel.Instance.Controller.FullscreenView(false);
		}

		private void btMinus_Click(object sender, RoutedEventArgs e)
		{
			// Press and release are sent back to back, so minus and plus act as single taps and
			// leave no held state for the timer to clear.
			GARVATROModel.Instance.DataModel.KeyPanelMapper.touchMinus(true);
			GARVATROModel.Instance.DataModel.KeyPanelMapper.touchMinus(false);
		}

		private void btPlus_Click(object sender, RoutedEventArgs e)
		{
			GARVATROModel.Instance.DataModel.KeyPanelMapper.touchPlus(true);
			GARVATROModel.Instance.DataModel.KeyPanelMapper.touchPlus(false);
		}

		/// <summary>
		/// Static, so all TouchPanel instances share one timestamp per direction. The start value
		/// of 0 counts as long expired.
		/// </summary>
		static long lastUpClickEvent = 0;
		private void rbUp_Click(object sender, RoutedEventArgs e)
		{
			// Stamped before the press so the 0.25 s release delay counts from this click.
			// Repeated clicks keep pushing the release further back.
			lastUpClickEvent = DateTime.Now.Ticks;
			GARVATROModel.Instance.DataModel.KeyPanelMapper.touchUp(true);
		}

		static long lastRightClickEvent = 0;
		private void rbRight_Click(object sender, RoutedEventArgs e)
		{
			lastRightClickEvent = DateTime.Now.Ticks;
			GARVATROModel.Instance.DataModel.KeyPanelMapper.touchRight(true);
		}

		static long lastDownClickEvent = 0;
		private void rbDown_Click(object sender, RoutedEventArgs e)
		{
			lastDownClickEvent = DateTime.Now.Ticks;
			GARVATROModel.Instance.DataModel.KeyPanelMapper.touchDown(true);
		}

		static long lastLeftClickEvent = 0;
		private void rbLeft_Click(object sender, RoutedEventArgs e)
		{
			lastLeftClickEvent = DateTime.Now.Ticks;
			GARVATROModel.Instance.DataModel.KeyPanelMapper.touchLeft(true);
		}
		#endregion
	}
}
