/*
 * Callback contract for reporting progress values of type T.
 */
namespace Tekla.BIM.Toolkit {
	public interface IProgress<T> {
		void Report(T value);
	}
}
