namespace Tekla.Reviewer.UserInterface.Contracts
{
    using System;

    /// <summary>
    /// Supplies display names; GetName should be called only for items CanProvideInfo accepts.
    /// </summary>
    public interface IPrimitiveInfoProvider
    {
        /// <summary>
        /// Determines, if this info provider can provide a name for the given item.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <returns>
        /// True, if this info provider can provide a name for this item, false otherwise.
        /// </returns>
        bool CanProvideInfo(object item);

        /// <summary>
        /// Returns a name for the given item. This is the name that will be given to the user.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <returns>
        /// The name that shall be given to the user for the item.
        /// </returns>
        string GetName(object item);

        /// <summary>
        /// Returns the local time the given item was last modified.
        /// </summary>
        DateTime GetModified(object item);
    }
}
