/*
 * Declares a converter that reports whether it handles a reference-object attribute and turns a
 * handled attribute into formatted text.
 */
namespace Tekla.Reviewer.UserInterface.Contracts
{
    using DataFoundation = Tekla.ModelSharingFoundation.Data;

    public interface IAttributeConverter
    {
        bool CanConvert(DataFoundation.ReferenceObjectAttribute attribute);

        string ToString(DataFoundation.ReferenceObjectAttribute attribute, string format, System.IFormatProvider formatProvider);
    }
}
