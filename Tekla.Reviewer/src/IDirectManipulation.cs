namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents interface for an object that can manage orbital camera of Direct Model Manipulator 
    /// before enabling redlining mode.
    /// </summary>
    public interface IDirectManipulation
    {
        /// <summary>
        /// Starts direct model manipulator.
        /// </summary>
        void InitializePlatform();

        /// <summary>
        /// Activates direct model manipulator, allowing the user to enable readlining mode.
        /// </summary>
        void ActivateMeasureState();

        /// <summary>
        /// Deactivates direct model manipulator.
        /// </summary>
        void DeactivateMeasureState();        
    }
}
