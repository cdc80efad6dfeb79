/*
 * Event payload that carries one non-null reference value. It rejects a null value and, when T is
 * string, an empty string.
 */
namespace Tekla
{
	#region Using Directives

	using System;

	#endregion Using Directives

	public class EventArgs<T> : EventArgs, IEventArgs<T> where T : class
	{
		public EventArgs(T value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}

			if (value is string && string.IsNullOrEmpty(value as string))
			{
				throw new ArgumentException("string value cannot be null or empty", nameof(value));
			}

			this.Value = value;
		}

		public T Value { get; private set; }
	}
}
