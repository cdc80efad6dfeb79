namespace Tekla.Reviewer.Services
{
	/// <summary>
	/// The state of the keyboard: whether Control and Shift keys are down or not.
	/// </summary>
	internal struct KeyboardState
	{
		private readonly bool _control;
		private readonly bool _shift;

		/// <summary>
		/// Initializes a new instance of the <see cref="KeyboardState"/> class from the raw evemt data.
		/// </summary>
		/// <param name="parameter">
		/// The raw event data from <see cref="System.Windows.Input.KeyboardDevice"/>-event
		/// </param>
		internal KeyboardState(int parameter)
		{
			// Each key is a separate bit of the parameter, so both can be set at once, e.g. 12
			// means Ctrl and Shift.
			const int SHIFT_KEY = 4; // (1 << 2)
			const int CTRL_KEY = 8; // (1 << 3)

			// Only these two bits are read; other bits in the parameter are ignored.
			if ((parameter & CTRL_KEY) == CTRL_KEY)
			{
				_control = true;
			}
			else
			{
				_control = false;
			}
			if ((parameter & SHIFT_KEY) == SHIFT_KEY)
			{
				_shift = true;
			}
			else
			{
				_shift = false;
			}
		}

		/// <summary>
		/// A value indicating whether Control key is down.
		/// </summary>
		public bool Ctrl
		{
			get { return _control; }
		}

		/// <summary>
		/// A value indicating whether Shift key is down.
		/// </summary>
		public bool Shift
		{
			get { return _shift; }
		}
	}
}
