using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides interface for mapping <see cref="MarkupEntity"/> to <see cref="ISelectableMarkup"/> and vice versa.
    /// </summary>
    public interface ISelectableMarkupIndex
    {
        /// <summary>
        /// Gets the <see cref="ISelectableMarkup"/> corresponding to specified data object.
        /// </summary>
        /// <param name="dataObject">The markup data-object value.</param>
        /// <returns>The corresponding <see cref="ISelectableMarkup"/>.</returns>
        /// <remarks>
        /// <para>The values of redlining markups are equal to <see cref="MarkupEntity"/>.</para>
        /// </remarks>
        ISelectableMarkup GetSelectableMarkup(object dataObject);

        /// <summary>
        /// Gets the <see cref="ISelectableMarkup"/> corresponding to specified markup.
        /// </summary>
        /// <param name="markup">The markup whose conterpart is to get.</param>
        /// <returns>The corresponding <see cref="ISelectableMarkup"/>.</returns>
        ISelectableMarkup GetSelectableMarkup(MarkupEntity markup);
    }
}
