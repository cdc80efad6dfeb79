/*
 * Turns a selectable entity into its note count as text, and returns an empty string when the
 * count is zero or less or the value is not an ISelectableEntity.
 */
using System.ComponentModel.Composition;

namespace Tekla.Reviewer.UserInterface.Converters
{
    [Export(typeof(ConvertSelectableEntityToNumberOfVisibleAssociations))]
    class ConvertSelectableEntityToNumberOfVisibleAssociations : ConvertPrimitiveTo<string>
    {
        public override string Convert(object value)
        {
            ISelectableEntity selectable = value as ISelectableEntity;
            if (selectable != null && selectable.NoteCounter > 0)
            {
                return string.Format("{0}", selectable.NoteCounter);
            }

            return string.Empty;
        }
    }
}
