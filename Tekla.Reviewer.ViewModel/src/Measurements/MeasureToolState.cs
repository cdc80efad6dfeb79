/*
 * Measure tool states, from disabled through nothing picked, first picked and second picked.
 */
namespace Tekla.Reviewer.ViewModel.Measurements
{
    public enum MeasureToolState
    {
        Disabled,
        NothingPicked,
        FirstPicked,
        SecondPicked
    }
}
