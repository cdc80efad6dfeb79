namespace Tekla.Reviewer.UserInterface.Contracts
{
    /// <summary>
    /// Adds file details for reference items on top of the display name.
    /// </summary>
    public interface IReferencePrimitiveInfoProvider : IPrimitiveInfoProvider
    {
        /// <summary>
        /// Returns the location for this item.
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>location</returns>
        string GetLocation(object item);

        /// <summary>
        /// Returns the file name for this item.
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>file name</returns>
        string GetFileName(object item);

        /// <summary>
        /// Returns the extension for this item.
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>extension (.ex)</returns>
        string GetExtension(object item);
    }
}
