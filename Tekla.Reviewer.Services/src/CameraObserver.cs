/*
 * Mirrors an observed interactor camera onto a Viewport3D by forwarding each change callback
 * straight to the matching viewport setter. The callbacks ignore the camera argument and pass on
 * only the new value, so the viewport follows whichever camera raised the notification.
 */
namespace Tekla.Reviewer.Services
{
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.ModelSharingFoundation.Interactor;
    using Tekla.ModelSharingFoundation.Wpf;

    /// <summary>
    /// Keeps the <see cref="Viewport3D"/> camera location and direction in sync with another camera whose changes are observed.
    /// </summary>
    internal class CameraObserver : IInteractorCameraObserver
    {
        private readonly Viewport3D _viewport3D;

        /// <summary>
        /// The viewport is stored without a null check, so a null argument only fails when the
        /// first callback runs.
        /// </summary>
        internal CameraObserver(Viewport3D viewport3D)
        {
            this._viewport3D = viewport3D;
        }

        #region IInteractorCameraObserver Members

        public void OnProjectionTypeChanged(IInteractorCamera cameraInterface, ProjectionType projectionType)
        {
            this._viewport3D.SetProjectionType(projectionType);
        }

        public void OnViewScaleChanged(IInteractorCamera cameraInterface, double viewScale)
        {
            this._viewport3D.SetCameraViewScale(viewScale);
        }

        public void OnViewAngleChanged(IInteractorCamera cameraInterface, double viewAngle)
        {
            this._viewport3D.SetCameraViewAngle(viewAngle);
        }

        /// <summary>
        /// Location, direction and up vector are applied in one call rather than one setter each.
        /// </summary>
        public void OnCameraOrientationChanged(IInteractorCamera cameraInterface, Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector)
        {
            this._viewport3D.SetCameraOrientation(cameraLocation, cameraDirection, cameraUpVector);
        }

        #endregion
    }
}
