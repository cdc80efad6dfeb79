/*
 * Wraps a 3D view for one viewport context: the constructor builds the view from the context's
 * view binding, then creates a camera observer on that view and registers it with the context.
 */
namespace Tekla.Reviewer.Services
{
    using System;
    using System.ComponentModel.Composition;
    using Tekla.ModelSharingFoundation.Wpf;
    using Tekla.Reviewer.Contracts;

    public class Viewport : IViewport, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        public Viewport(ViewportContext context)
        {
            // A null context is allowed: the view then gets a null binding, and no observer is
            // registered.
            this.Viewport3D = new Viewport3D(context != null ? context.Content.Model.ViewBinding : null);
            this.ViewportContext = context;
            // Created after Viewport3D is assigned, because the observer is built on that view.
            _cameraObserver = new CameraObserver(this.Viewport3D);
            if (context != null)
            {
                context.AttachCameraObserver(_cameraObserver);
            }
        }

        #region IViewport members

        public Viewport3D Viewport3D { get; private set; }

        public ViewportContext ViewportContext { get; private set; }

        public void Dispose()
        {
            // Only the view is disposed here; the context and the observer are not touched.
            this.Viewport3D.Dispose();
        }

        #endregion IViewport member

        #region INotifyPropertyChanged Members

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged.Raise(this, propertyName);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        private readonly CameraObserver _cameraObserver;
    }
}
