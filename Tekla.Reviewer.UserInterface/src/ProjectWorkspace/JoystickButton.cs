using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.Reviewer.ViewModel.KeyboardShortcuts;
using Tekla.Reviewer.ViewModel.ModelView;
using Tekla.Reviewer.ViewModel.Snapshots;

namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
	/// <summary>
	/// Joystick button for 3d view. Contains up, down, left, right and middle button.
	/// </summary>
	public class JoystickButton : ContentControl
	{
		/// <summary>
		/// The fixed distance for up down left right shifting
		/// </summary>
		private const double StaticDirectionalSpeed = 0.05;

		/// <summary>
		/// Is checked property
		/// </summary>
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(JoystickButton), new PropertyMetadata(false));

		/// <summary>
		/// Joystick action property
		/// </summary>
		public static readonly DependencyProperty JoystickActionProperty = DependencyProperty.Register("JoystickAction", typeof(IJoystickAction), typeof(JoystickButton));

		/// <summary>
		/// Buttons scale factor property
		/// </summary>
		public static readonly DependencyProperty ButtonsScaleFactorProperty = DependencyProperty.Register("ButtonsScaleFactor", typeof(double), typeof(JoystickButton), new PropertyMetadata(1.0));

		/// <summary>
		/// Followed axis property
		/// </summary>
		public static readonly DependencyProperty FollowedAxisProperty = DependencyProperty.Register("FollowedAxis", typeof(FollowedAxisEnum.FollowedAxisType), typeof(JoystickButton), new PropertyMetadata(FollowedAxisEnum.FollowedAxisType.Both));

		/// <summary>
		/// Buttons background property
		/// </summary>
		public static readonly DependencyProperty ButtonsBackgroundProperty = DependencyProperty.Register("ButtonsBackground", typeof(Brush), typeof(JoystickButton), new PropertyMetadata(null));

		/// <summary>
		/// Buttons opacity property
		/// </summary>
		public static readonly DependencyProperty ButtonsOpacityProperty = DependencyProperty.Register("ButtonsOpacity", typeof(double), typeof(JoystickButton), new PropertyMetadata(0.0));

		/// <summary>
		/// Action running flag
		/// </summary>
		private bool _actionRunning;

		/// <summary>
		/// Joystick canvas
		/// </summary>
		private System.Windows.Controls.Canvas _canvas;

		/// <summary>
		/// Joystick button
		/// </summary>
		private ToggleButton _joyButton;

		/// <summary>
		/// The joystick buttons canvas middle point
		/// </summary>
		private Point _middleGridPoint;

		/// <summary>
		/// The joystick buttons default coordinates
		/// </summary>
		private Point _joyButtonDefaultLocation;

		/// <summary>
		/// Is joystick button down
		/// </summary>
		private bool _isJoyButtonDown;

		/// <summary>
		/// Old position of joystick button
		/// </summary>
		private Point _oldPosition;

		/// <summary>
		/// Static constructor
		/// </summary>
		static JoystickButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(JoystickButton), new FrameworkPropertyMetadata(typeof(JoystickButton)));
		}

		/// <summary>
		/// Gets or sets a value that indicates is control checked or not
		/// </summary>
		public bool IsChecked
		{
			get
			{
				return (bool)GetValue(IsCheckedProperty);
			}

			set
			{
				SetValue(IsCheckedProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets joystick action
		/// </summary>
		public IJoystickAction JoystickAction
		{
			get
			{
				return (IJoystickAction)GetValue(JoystickActionProperty);
			}

			set
			{
				SetValue(JoystickActionProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets buttons scale factor
		/// </summary>
		public double ButtonsScaleFactor
		{
			get
			{
				return (double)GetValue(ButtonsScaleFactorProperty);
			}

			set
			{
				SetValue(ButtonsScaleFactorProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets followed axis
		/// </summary>
		public FollowedAxisEnum.FollowedAxisType FollowedAxis
		{
			get
			{
				return (FollowedAxisEnum.FollowedAxisType)GetValue(FollowedAxisProperty);
			}

			set
			{
				SetValue(FollowedAxisProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets buttons background
		/// </summary>
		public Brush ButtonsBackground
		{
			get
			{
				return (Brush)GetValue(ButtonsBackgroundProperty);
			}

			set
			{
				SetValue(ButtonsBackgroundProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets buttons opacity from main's window styles
		/// </summary>
		public double ButtonsOpacity
		{
			get
			{
				return (double)GetValue(ButtonsOpacityProperty);
			}

			set
			{
				SetValue(ButtonsOpacityProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets keyboard shortcut manager
		/// </summary>
		public IKeyboardShortcutManager KeyboardShortcutManager { get; set; }

		/// <summary>
		/// Gets or sets model view presentation
		/// </summary>
		public ModelViewPresentation ModelViewPresentation { get; set; }

		/// <summary>
		/// Gets or sets view management
		/// </summary>
		public ViewManagement ViewManagement { get; set; }

		/// <summary>
		/// Called after the template is applied.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Focus, touch manipulation and press-and-hold are turned off so the joystick only
			// reacts to mouse events and does not take keyboard focus away from the view.
			this.Focusable = false;
			this.IsManipulationEnabled = false;
			Stylus.SetIsPressAndHoldEnabled(this, false);

			_canvas = Template.FindName("PART_JoyButtonCanvas", this) as Canvas;

			if (_canvas != null)
			{
				// Preview events on the canvas are used so drag tracking still works while the
				// mouse is over the child buttons.
				_canvas.PreviewMouseMove += MouseMoveHandler;
				_canvas.PreviewMouseUp += MouseUpHandler;
				_canvas.PreviewMouseDown += OnPreviewMouseDown;
			}

			_joyButton = Template.FindName("PART_JoyButton", this) as ToggleButton;

			if (_joyButton != null)
			{
				// Double clicks are swallowed so a fast second press does not act as a
				// double-click command.
				_joyButton.PreviewMouseDoubleClick += (s, e) => { e.Handled = true; };
				_joyButton.PreviewMouseLeftButtonDown += OnJoyButtonClick;
				_joyButton.Loaded += OnJoystickButtonLoaded;
			}

			RepeatButton topButton = Template.FindName("PART_TopButton", this) as RepeatButton;

			if (topButton != null)
			{
				topButton.PreviewMouseDoubleClick += (s, e) => { e.Handled = true; };
				topButton.Click += OnTopButtonClick;
			}

			RepeatButton bottomButton = Template.FindName("PART_BottomButton", this) as RepeatButton;

			if (bottomButton != null)
			{
				bottomButton.PreviewMouseDoubleClick += (s, e) => { e.Handled = true; };
				bottomButton.Click += OnBottomButtonClick;
			}

			RepeatButton rightButton = Template.FindName("PART_RightButton", this) as RepeatButton;

			if (rightButton != null)
			{
				rightButton.PreviewMouseDoubleClick += (s, e) => { e.Handled = true; };
				rightButton.Click += OnRightButtonClick;
			}

			RepeatButton leftButton = Template.FindName("PART_LeftButton", this) as RepeatButton;

			if (leftButton != null)
			{
				leftButton.PreviewMouseDoubleClick += (s, e) => { e.Handled = true; };
				leftButton.Click += OnLeftButtonClick;
			}
		}

		/// <summary>
		/// Joystick button loaded event
		/// </summary>
		/// <param name="sender">Sender item</param>
		/// <param name="e">Routed event arguments</param>
		private void OnJoystickButtonLoaded(object sender, RoutedEventArgs e)
		{
			var joyButtonLabel = Template.FindName("PART_JoyButtonLabel", this) as Label;

			if (joyButtonLabel != null && _canvas != null && _joyButton != null)
			{
				// The label's centre, converted to canvas coordinates, becomes the joystick
				// centre; the button is offset by half its size so its own centre sits there. For
				// example a label at canvas (40, 40) sized 20x20 gives centre (50, 50), and a
				// 16x16 button goes to (42, 42).
				Vector2 size = new Point(joyButtonLabel.ActualWidth, joyButtonLabel.ActualHeight).AsVector2(joyButtonLabel);
				Point joyButtonPos = joyButtonLabel.PointToScreen(default(Point));
				joyButtonPos.X += size.X / 2;
				joyButtonPos.Y += size.Y / 2;
				_middleGridPoint = _canvas.PointFromScreen(joyButtonPos);
				_joyButtonDefaultLocation = new Point(_middleGridPoint.X - (_joyButton.ActualWidth / 2), _middleGridPoint.Y - (_joyButton.ActualHeight / 2));

				Canvas.SetTop(_joyButton, _joyButtonDefaultLocation.Y);
				Canvas.SetLeft(_joyButton, _joyButtonDefaultLocation.X);
			}
		}

		/// <summary>
		/// Joystick button clicked
		/// </summary>
		/// <param name="sender">Sender item</param>
		/// <param name="e">Routed event arguments</param>
		private void OnJoyButtonClick(object sender, RoutedEventArgs e)
		{
			_isJoyButtonDown = true;
			// Starts the timing base so the first rendered step moves in proportion to the time
			// since the press.
			_lastCheckpoint = Stopwatch.GetTimestamp();

			if (JoystickAction != null)
			{
				JoystickAction.Initialize(null);
			}
		}

		/// <summary>
		/// Starts joystick button action
		/// </summary>
		private void StartJoyButtonAction()
		{
			if (!_actionRunning)
			{
				_actionRunning = true;
			}

			_isJoyButtonDown = true;

			// Capture keeps move and up events coming to the canvas after the pointer leaves it,
			// so the button is always released and reset.
			if (!_canvas.CaptureMouse())
			{
				throw new InvalidOperationException("Will not work without mouse capture.");
			}
		}

		/// <summary>
		/// The mouse is pressed and the button is selected under the cursor
		/// </summary>
		/// <param name="sender">Sender item</param>
		/// <param name="e">Mouse buttons event arguments</param>
		private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			var senderObject = sender as Canvas;

			if (senderObject != null)
			{
				_oldPosition = e.GetPosition(senderObject);
			}
		}

		/// <summary>
		/// Measure test on how long the button is down
		/// </summary>
		private long _lastCheckpoint = -1;

		/// <summary>
		/// Elapsed time
		/// </summary>
		private double Elapsed
		{
			get
			{
				// The timestamp difference is divided by 1e9, which is seconds only when the
				// stopwatch frequency is 1 GHz. Reading this property also moves the checkpoint,
				// so each call returns only the time since the previous call.
				var elapsed = (Stopwatch.GetTimestamp() - _lastCheckpoint) / 1e9;
				_lastCheckpoint = Stopwatch.GetTimestamp();
				return elapsed;
			}
		}

		/// <summary>
		/// Mouse moving inside the middle joystick button
		/// </summary>
		/// <param name="sender">Sender item</param>
		/// <param name="e">Mouse buttons event arguments</param>
		private void MouseMoveHandler(object sender, MouseEventArgs e)
		{
			var positionSender = sender as Canvas;

			if (positionSender != null)
			{
				Point position = e.GetPosition(positionSender);

				// If mouse goes out of joystick, recalculate starting point of where mouse has entered again
				if (_joyButton != null && !_actionRunning &&
					((_oldPosition - position).Length > 2) && e.LeftButton == MouseButtonState.Pressed)
				{
					_oldPosition = position;
					_lastCheckpoint = Stopwatch.GetTimestamp();
					StartJoyButtonAction();
				}
				else if (!_isJoyButtonDown)
				{
					_oldPosition = position;
					return;
				}

				// The offset is taken from the joystick centre, not from the press point, so speed
				// and direction depend on how far the button is pulled from the middle.
				var delta = new Point(position.X - _middleGridPoint.X, position.Y - _middleGridPoint.Y);

				if (FollowedAxis == FollowedAxisEnum.FollowedAxisType.Both)
				{
					// A dead zone of 5 pixels per axis: smaller offsets stop the movement but
					// still move the button.
					_actionRunning = Math.Abs(delta.X) > 5 || Math.Abs(delta.Y) > 5 ? true : false;

					if (_joyButton != null)
					{
						Canvas.SetLeft(_joyButton, GetX(position));
						Canvas.SetTop(_joyButton, GetY(position));
					}

					Distance = Math.Sqrt(Math.Pow(Math.Abs(delta.X), 2) + Math.Pow(Math.Abs(delta.Y), 2));
					DistanceVector = new Vector2(delta.X, delta.Y);
				}
				else if (FollowedAxis == FollowedAxisEnum.FollowedAxisType.Y)
				{
					_actionRunning = Math.Abs(delta.Y) > 5 ? true : false;

					if (_joyButton != null)
					{
						Canvas.SetTop(_joyButton, GetY(position));
					}

					Distance = Math.Abs(delta.Y);
					// On a single followed axis only that component is updated; the other keeps
					// its previous value, which is zero after a release.
					DistanceVector = new Vector2(DistanceVector.X, delta.Y);
				}
				else
				{
					_actionRunning = Math.Abs(delta.X) > 5 ? true : false;

					if (_joyButton != null)
					{
						Canvas.SetLeft(_joyButton, GetX(position));
					}

					Distance = Math.Abs(delta.X);
					DistanceVector = new Vector2(delta.X, DistanceVector.Y);
				}

				if (_actionRunning)
				{
					StartAction();
				}
				
				// Any drag over the joystick stops a running slide show.
				ViewManagement.StopSlideShow();
			}
		}

		/// <summary>
		/// Control drag distance from middle grid point (0, 0)
		/// </summary>
		public double Distance { get; private set; }

		/// <summary>
		/// Control drag distance vector from middle grid point (0, 0)
		/// </summary>
		public Vector2 DistanceVector { get; private set; }

		/// <summary>
		/// Gets X value on canvas
		/// </summary>
		/// <param name="pos">Position</param>
		/// <returns>X value of joystick button</returns>
		private double GetX(Point pos)
		{
			// The button is clamped so it stays fully inside the canvas; the returned value is its
			// left edge, not its centre.
			if (pos.X > _canvas.ActualWidth - _joyButton.ActualWidth / 2)
			{
				return _canvas.ActualWidth - _joyButton.ActualWidth;
			}
			else if (pos.X < _joyButton.ActualWidth / 2)
			{
				return 0;
			}

			return pos.X - _joyButton.ActualWidth / 2;
		}

		/// <summary>
		/// Gets Y value on canvas
		/// </summary>
		/// <param name="pos">Position</param>
		/// <returns>Y value of joystick button</returns>
		private double GetY(Point pos)
		{
			if (pos.Y > _canvas.ActualHeight - _joyButton.ActualHeight / 2)
			{
				return _canvas.ActualHeight - _joyButton.ActualHeight;
			}
			else if (pos.Y < _joyButton.ActualHeight / 2)
			{
				return 0;
			}

			return pos.Y - (_joyButton.ActualHeight / 2);
		}

		/// <summary>
		/// Left button clicked event
		/// </summary>
		/// <param name="sender">Sender item</param>
		/// <param name="e">Routed event arguments</param>
		private void OnLeftButtonClick(object sender, RoutedEventArgs e)
		{
			if (!_isJoyButtonDown)
			{
				// Arrow buttons are ignored while the joystick is dragged. Each click or repeat
				// moves by a fixed 0.05 step, independent of time.
				JoystickAction.Initialize(null);
				JoystickAction.Action(new Vector2(-StaticDirectionalSpeed, 0));
				ViewManagement.StopSlideShow();
			}
		}

		/// <summary>
		/// Right button clicked event
		/// </summary>
		/// <param name="sender">Sender item</param>
		/// <param name="e">Routed event arguments</param>
		private void OnRightButtonClick(object sender, RoutedEventArgs e)
		{
			if (!_isJoyButtonDown)
			{
				JoystickAction.Initialize(null);
				JoystickAction.Action(new Vector2(StaticDirectionalSpeed, 0));
				ViewManagement.StopSlideShow();
			}
		}

		/// <summary>
		/// Top button clicked event
		/// </summary>
		/// <param name="sender">Sender item</param>
		/// <param name="e">Routed event arguments</param>
		private void OnTopButtonClick(object sender, RoutedEventArgs e)
		{
			if (!_isJoyButtonDown)
			{
				JoystickAction.Initialize(null);
				JoystickAction.Action(new Vector2(0, -StaticDirectionalSpeed));
				ViewManagement.StopSlideShow();
			}
		}

		/// <summary>
		/// Bottom button clicked event
		/// </summary>
		/// <param name="sender">Sender item</param>
		/// <param name="e">Routed event arguments</param>
		private void OnBottomButtonClick(object sender, RoutedEventArgs e)
		{
			if (!_isJoyButtonDown)
			{
				JoystickAction.Initialize(null);
				JoystickAction.Action(new Vector2(0, StaticDirectionalSpeed));
				ViewManagement.StopSlideShow();
			}
		}

		/// <summary>
		/// Manages what happens when mouse button is up
		/// </summary>
		/// <param name="sender">Sender item</param>
		/// <param name="e">Mouse buttons event arguments</param>
		private void MouseUpHandler(object sender, MouseButtonEventArgs e)
		{
			// Release resets the distance, the vector and the button position, and ending the
			// action stops the render loop on its next pass.
			_isJoyButtonDown = false;
			EndAction();
			Distance = 0;
			DistanceVector = default(Vector2);

			if (_joyButton != null)
			{
				Canvas.SetTop(_joyButton, _joyButtonDefaultLocation.Y);
				Canvas.SetLeft(_joyButton, _joyButtonDefaultLocation.X);
			}

			_canvas.ReleaseMouseCapture();
		}

		/// <summary>
		/// Action is started
		/// </summary>
		private void StartAction()
		{
			_actionRunning = true;
			// The render loop is queued at Input priority, so input is still handled between
			// steps.
			Application.Current.InvokeLater(RenderAction, System.Windows.Threading.DispatcherPriority.Input);
		}

		/// <summary>
		/// Action is rendered
		/// </summary>
		private void RenderAction()
		{
			// Each pass schedules the next one only while the action runs, so clearing the flag
			// ends the loop. The step scales with the elapsed time, for example offset (20, 0)
			// over 0.016 gives (0.32, 0).
			if (_actionRunning && JoystickAction != null)
			{
				double elapsed = Elapsed;

				JoystickAction.Action(DistanceVector * elapsed);
				Application.Current.InvokeLater(RenderAction, System.Windows.Threading.DispatcherPriority.Input);
			}
		}

		/// <summary>
		/// Action is ended
		/// </summary>
		private void EndAction()
		{
			this._actionRunning = false;
		}
	}
}
