/*
 * Holds two shared snapshot sizes: 256×192 by default and 1024×768 large.
 */
using System.Drawing;

namespace Tekla.Reviewer.ViewModel.Settings
{
  public abstract class SnapshotSettings
  {
    public static readonly Size DefaultSize = new Size(256, 192);
    public static readonly Size LargeSize = new Size(1024, 768);
  }
}
