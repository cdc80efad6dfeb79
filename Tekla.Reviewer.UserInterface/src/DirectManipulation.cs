#region

using System.ComponentModel.Composition;
using Tekla.WPF.Composition;

#endregion

namespace Tekla.Reviewer.UserInterface
{
    /// <summary>
    ///     Export that platform direct manipulation platform for the 3dviewer
    /// </summary>
    [Export(typeof (DirectManipulation))]
    public class DirectManipulation : IPartImportsSatisfiedNotification
    {
        /// <summary>
        ///     Gets/sets the platform that is the current (normal/touch) platform
        /// </summary>
        [Import(typeof (IDirectManipulation))]
        public IDirectManipulation Platform { get; set; }


        /// <summary>
        /// Called when all imports are satisfied
        /// </summary>
        public void OnImportsSatisfied()
        {
            Platform.InitializePlatform();
        }
    }
}
