/*
 * Parameterless delegate types for callbacks run at startup and shutdown.
 */
namespace Tekla.WPF.Composition
{
   public delegate void StartupMethod();
   public delegate void ShutdownMethod();
}
