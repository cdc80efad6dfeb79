namespace Tekla.ModelSharingFoundation.Wpf
{
  /// <summary>
  /// Modifier key flags of a mouse message, as Windows packs them (MK_SHIFT, MK_CONTROL).
  /// </summary>
  public enum MouseModifierKey
  {
    Shift = 0x04,
    Ctrl = 0x08
  }
}
