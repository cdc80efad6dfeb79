/*
 * Lists the display states of a reference object: plain, highlighted and selected looks,
 * wireframe, transparent, hidden and ghost modes, locking, and selection root, target and context
 * roles. Every member from Solid onward is an alias with the value of an earlier member, so the
 * two names compare equal, and a switch can't have a case label for both.
 */
namespace Tekla.ModelSharingFoundation.GeometricModel
{
  public enum ReferenceObjectState
  {
    /// <summary>
    /// Default has the value 0, which is what an unset field of this type holds.
    /// </summary>
    Default,
    Highlighted,
    Selected,
    HighlightedSelected,
    Wireframe,
    Hidden,
    Transparent,
    Ghost,
    WireframeHighlighted,
    WireframeSelected,
    WireframeHighlightedSelected,
    TransparentHighlighted,
    TransparentSelected,
    TransparentHighlightedSelected,
    Locked,
    SelectionRoot,
    SelectionRootSelected,
    SelectionRootLocked,
    SelectionRootAnchored,
    SelectionRootAnchoredSelected,
    SelectionTargetUnknown,
    SelectionTargetPart,
    SelectionTargetCutting,
    SelectionContextLocked,
    SelectionContextPrimary,
    SelectionContextSecondary,
    TransparencyGhostsSelected,
    // Other names of the states above.
    Solid = Default,
    ShadedSolid = Default,
    SolidHighlighted = Highlighted,
    SolidSelected = Selected,
    SelectedHighlighted = HighlightedSelected,
    ShadedTransparent = Transparent,
    Ghosted = Ghost,
    HighlightedWireframe = WireframeHighlighted,
    SelectedWireframe = WireframeSelected,
    SelectedHighlightedWireframe = WireframeHighlightedSelected,
    /// <summary>
    /// Two aliases can share one target: SelectedHighlightedWireframe and
    /// WireframeSelectedHighlighted both equal WireframeHighlightedSelected, and
    /// TransparentSelectedHighlighted below does the same for TransparentHighlightedSelected.
    /// </summary>
    WireframeSelectedHighlighted = WireframeHighlightedSelected,
    HighlightedTransparent = TransparentHighlighted,
    SelectedTransparent = TransparentSelected,
    SelectedHighlightedTransparent = TransparentHighlightedSelected,
    TransparentSelectedHighlighted = TransparentHighlightedSelected
  }
}
