/*
 * Contract for pausing notifications; it returns an IDisposable that the caller disposes to end
 * the pause.
 */
namespace Tekla.BIM.Toolkit {
	using System;

	public interface ISuppressNotifications {
		IDisposable SuppressNotifications();
	}
}
