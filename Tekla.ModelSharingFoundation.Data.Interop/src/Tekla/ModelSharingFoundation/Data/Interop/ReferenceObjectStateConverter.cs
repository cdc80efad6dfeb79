/*
 * Maps the public ReferenceObjectState to the native ForeignObjectState_e. Each of the fourteen
 * named states has a native value with a matching name. Together they cover the plain,
 * highlighted, selected, wireframe and transparent combinations, plus Hidden and Ghost.
 */
namespace Tekla.ModelSharingFoundation.Data.Interop
{
    internal struct ReferenceObjectStateConverter
    {
        /// <summary>
        /// Needs no instance of the struct. Each case assigns one value and breaks, so exactly one
        /// assignment at most replaces the starting value.
        /// </summary>
        public static ForeignObjectState_e ToNative(ReferenceObjectState timeValue)
        {
            // eFOS_DEFAULT is the mapping for Default and also the result for any value no case
            // matches, such as an integer cast to ReferenceObjectState outside its named values.
            // The method therefore never throws.
            ForeignObjectState_e result = ForeignObjectState_e.eFOS_DEFAULT;
            switch (timeValue)
            {
                case ReferenceObjectState.Default:
                    result = ForeignObjectState_e.eFOS_DEFAULT;
                    break;
                case ReferenceObjectState.Highlighted:
                    result = ForeignObjectState_e.eFOS_HIGHLIGHTED;
                    break;
                case ReferenceObjectState.Selected:
                    result = ForeignObjectState_e.eFOS_SELECTED;
                    break;
                case ReferenceObjectState.HighlightedSelected:
                    result = ForeignObjectState_e.eFOS_HIGHLIGHTED_SELECTED;
                    break;
                case ReferenceObjectState.Wireframe:
                    result = ForeignObjectState_e.eFOS_WIREFRAME;
                    break;
                case ReferenceObjectState.Hidden:
                    result = ForeignObjectState_e.eFOS_HIDDEN;
                    break;
                case ReferenceObjectState.Transparent:
                    result = ForeignObjectState_e.eFOS_TRANSPARENT;
                    break;
                case ReferenceObjectState.Ghost:
                    result = ForeignObjectState_e.eFOS_GHOST;
                    break;
                case ReferenceObjectState.WireframeHighlighted:
                    result = ForeignObjectState_e.eFOS_WIREFRAME_HIGHLIGHTED;
                    break;
                case ReferenceObjectState.WireframeSelected:
                    result = ForeignObjectState_e.eFOS_WIREFRAME_SELECTED;
                    break;
                case ReferenceObjectState.WireframeHighlightedSelected:
                    result = ForeignObjectState_e.eFOS_WIREFRAME_HIGHLIGHTED_SELECTED;
                    break;
                case ReferenceObjectState.TransparentHighlighted:
                    result = ForeignObjectState_e.eFOS_TRANSPARENT_HIGHLIGHTED;
                    break;
                case ReferenceObjectState.TransparentSelected:
                    result = ForeignObjectState_e.eFOS_TRANSPARENT_SELECTED;
                    break;
                case ReferenceObjectState.TransparentHighlightedSelected:
                    result = ForeignObjectState_e.eFOS_TRANSPARENT_HIGHLIGHTED_SELECTED;
                    break;
            }
            return result;
        }
    }
}
