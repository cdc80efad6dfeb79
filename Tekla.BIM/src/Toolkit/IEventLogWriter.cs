/*
 * Sink that writes one log line from a source, a format string and its arguments.
 */
namespace Tekla.BIM.Toolkit {
	public interface IEventLogWriter {
		void WriteLine(object source, string format, params object[] data);
	}
}
