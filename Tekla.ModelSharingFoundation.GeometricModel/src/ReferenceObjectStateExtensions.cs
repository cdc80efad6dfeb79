/*
 * Maps each public reference object state to the interop state the geometric model understands.
 * The fourteen states that have a same-named interop value map one to one. The locked, selection
 * root, selection target, selection context and ghost-selection states fold onto Highlighted,
 * HighlightedSelected, Transparent or Ghost. Any other value throws ArgumentOutOfRangeException.
 * The transaction handler uses this conversion both for object state changes and for state
 * presentation changes.
 */
using System;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    /// <intenal/>
    internal static class ReferenceObjectStateExtensions
    {
        /// <summary>
        ///     Converts to interop type.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns>State of the reference object.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">state</exception>
        public static Data.Interop.ReferenceObjectState ToInteropType(this ReferenceObjectState state)
        {
            // This initial value never reaches the return: every listed case overwrites it and the
            // default branch throws.
            Data.Interop.ReferenceObjectState referenceObjectStateState = Data.Interop.ReferenceObjectState.Default;
            switch (state)
            {
                case ReferenceObjectState.Default:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.Default;
                    break;

                case ReferenceObjectState.Highlighted:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.Highlighted;
                    break;

                case ReferenceObjectState.Selected:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.Selected;
                    break;

                case ReferenceObjectState.HighlightedSelected:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.HighlightedSelected;
                    break;

                case ReferenceObjectState.Wireframe:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.Wireframe;
                    break;

                case ReferenceObjectState.Hidden:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.Hidden;
                    break;

                case ReferenceObjectState.Transparent:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.Transparent;
                    break;

                case ReferenceObjectState.Ghost:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.Ghost;
                    break;

                case ReferenceObjectState.WireframeHighlighted:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.WireframeHighlighted;
                    break;

                case ReferenceObjectState.WireframeSelected:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.WireframeSelected;
                    break;

                case ReferenceObjectState.WireframeHighlightedSelected:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.WireframeHighlightedSelected;
                    break;

                case ReferenceObjectState.TransparentHighlighted:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.TransparentHighlighted;
                    break;

                case ReferenceObjectState.TransparentSelected:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.TransparentSelected;
                    break;

                case ReferenceObjectState.TransparentHighlightedSelected:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.TransparentHighlightedSelected;
                    break;

                // The states of the locked and selection tools have no native state of their own;
                // each is drawn in the nearest native one.
                case ReferenceObjectState.Locked:
                // Locked and the three SelectionRoot states without selection all become plain
                // Highlighted, so once converted they cannot be told apart from an ordinary
                // highlighted object.
                case ReferenceObjectState.SelectionRoot:
                case ReferenceObjectState.SelectionRootLocked:
                case ReferenceObjectState.SelectionRootAnchored:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.Highlighted;
                    break;

                // The two selected root variants keep their selection by becoming
                // HighlightedSelected, matching how a selected, highlighted ordinary object is
                // drawn.
                case ReferenceObjectState.SelectionRootSelected:
                case ReferenceObjectState.SelectionRootAnchoredSelected:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.HighlightedSelected;
                    break;

                // All six selection target and context states become plain Transparent, not
                // TransparentHighlighted, so after conversion they look like any transparent
                // object.
                case ReferenceObjectState.SelectionTargetUnknown:
                case ReferenceObjectState.SelectionTargetPart:
                case ReferenceObjectState.SelectionTargetCutting:
                case ReferenceObjectState.SelectionContextLocked:
                case ReferenceObjectState.SelectionContextPrimary:
                case ReferenceObjectState.SelectionContextSecondary:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.Transparent;
                    break;

                // The selection part is dropped here: a selected transparency ghost is drawn
                // exactly like an unselected Ghost.
                case ReferenceObjectState.TransparencyGhostsSelected:
                    referenceObjectStateState = Data.Interop.ReferenceObjectState.Ghost;
                    break;
                // Reached by any value not listed above, for example an integer cast to the
                // enumeration that matches none of the cases, so unmapped states fail loudly
                // instead of defaulting.
                default:
                    throw new ArgumentOutOfRangeException("state");
            }

            return referenceObjectStateState;
        }
    }
}
