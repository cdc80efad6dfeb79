/*
 * Contract for a group with settable expanded flag and property value.
 */
namespace Tekla.Reviewer.ViewModel
{
    public interface IItemsGroup
    {
        bool IsExpanded { get; set; }
        string PropertyValue { get; set; }
    }
}
