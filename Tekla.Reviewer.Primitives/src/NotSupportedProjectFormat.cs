namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// Class to check whether reviewer supports the project format
    /// </summary>
    public class NotSupportedProjectFormat
    {
        /// <summary>
        /// Constructs not supported project format class
        /// </summary>
        public NotSupportedProjectFormat()
        {
        }
    }
}
