/*
 * Contract for a control that is handed board information of one subtype T.
 */
namespace Gardenor.Client.Reviewer
{
    public interface IBoardInformationControl<T> where T : Structure.BoardInformation
    {
        void SetInformation(T value);
    }
}
