/*
 * Cancelable event payload with the same value checks as EventArgs<T>. The cancel flag starts
 * false unless the two-argument constructor sets it.
 */
namespace Tekla
{
	#region Using Directives

	using System;

	#endregion Using Directives

	public class CancelEventArgs<T> : System.ComponentModel.CancelEventArgs, IEventArgs<T> where T : class
	{
		public CancelEventArgs(T value) : this(value, false)
		{
		}

		public CancelEventArgs(T value, bool cancel) : base(cancel)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			if (value is string && string.IsNullOrEmpty(value as string))
			{
				throw new ArgumentException("string value cannot be null or empty", "value");
			}

			this.Value = value;
		}

		public T Value { get; private set; }
	}
}
