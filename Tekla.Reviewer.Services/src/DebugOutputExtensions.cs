namespace Tekla.Reviewer.Services
{
  /// <summary>
  /// Debug output written in the name of the object it is called on.
  /// </summary>
  internal static class DebugOutputExtensions
  {
    public static void WriteLine(this object origin, string format, params object[] arguments)
    {
      DebugOutput.WriteLine(origin, format, arguments);
    }
  }
}
