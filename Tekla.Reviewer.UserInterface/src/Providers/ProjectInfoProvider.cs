/*
 * Supplies a name and a local-time modified timestamp for Project items to anything that imports
 * info providers through MEF.
 */
namespace Tekla.Reviewer.UserInterface.Providers
{
    using System.ComponentModel.Composition;
    using Tekla.Reviewer.Primitives;

    [Export(typeof(Contracts.IPrimitiveInfoProvider))]
    internal class ProjectInfoProvider : Contracts.IPrimitiveInfoProvider
    {
        #region Public Methods and Operators

        public bool CanProvideInfo(object item)
        {
            return item is Project;
        }

        public System.DateTime GetModified(object item)
        {
            return ((Primitive)item).Timestamp.ToLocalTime();
        }

        /// <summary>
        /// Callers check CanProvideInfo first, because the cast throws on any item that is not a
        /// Project.
        /// </summary>
        public string GetName(object item)
        {
            return ((Project)item).Name;
        }
        #endregion
    }
}
