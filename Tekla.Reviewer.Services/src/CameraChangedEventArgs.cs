namespace Tekla.Reviewer.Services
{
    using System;

    using Tekla.ModelSharingFoundation.Interactor;

    /// <summary>
    /// This is the interactor camera changed event class
    /// </summary>
    public class CameraChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="interactorCamera">Interactor camera</param>
        public CameraChangedEventArgs(IInteractorCamera interactorCamera)
        {
            // A camera is required, so handlers can use InteractorCamera without checking it for
            // null.
            if (interactorCamera == null)
                throw new ArgumentNullException("interactorCamera");

            this.InteractorCamera = interactorCamera;
        }

        /// <summary>
        /// Interactor Camera
        /// </summary>
        public IInteractorCamera InteractorCamera { get; private set; }
    }
}
