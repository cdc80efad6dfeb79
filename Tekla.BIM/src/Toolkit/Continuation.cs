/*
 * Delegate shapes for code that takes a completion callback, either an Action or a Func returning
 * a result.
 */
namespace Tekla.BIM.Toolkit {
	using System;

	public delegate void Continuation(Action complete);
	public delegate void Continuation<TResult>(Func<TResult> complete);
}
