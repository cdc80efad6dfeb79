namespace Tekla.Reviewer.ViewModel.Models
{
    using System;
    using System.ComponentModel.Composition;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.Common.Geometry;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// Moves, rotates and scales a model: the model file keeps the new placement and a loaded
    /// model is moved in the 3D view with its grids.
    /// </summary>
    [Export(typeof(ModelRelocation))]
    public sealed class ModelRelocation
    {
        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        public event EventHandler<ModelFileEventArgs> Relocated;

        public void SetPosition(ModelFile modelFile, Vector3 position)
        {
            var transform = modelFile.GetTransform();
            Apply(modelFile, new AffineTransform3(transform.AxisX, transform.AxisY, transform.AxisZ, position, transform.Scale));
        }

        /// <summary>
        /// Turns the model about the vertical axis so that its X axis is at the given angle, in
        /// degrees, from the global X axis.
        /// </summary>
        public void SetRotation(ModelFile modelFile, double degrees)
        {
            var transform = modelFile.GetTransform();
            double cos = Math.Cos(degrees.ToRadians()), sin = Math.Sin(degrees.ToRadians());
            Apply(modelFile, new AffineTransform3(new UnitVector3(cos, sin, 0), new UnitVector3(-sin, cos, 0), UnitVector3.UnitZ, transform.Origin, transform.Scale));
        }

        public void SetScale(ModelFile modelFile, double scale)
        {
            var transform = modelFile.GetTransform();
            Apply(modelFile, new AffineTransform3(transform.AxisX, transform.AxisY, transform.AxisZ, transform.Origin, scale));
        }

        private void Apply(ModelFile modelFile, AffineTransform3 transform)
        {
            if (!modelFile.SetTransform(transform))
            {
                return;
            }

            var model = ModelParts.GetModel(modelFile);
            if (model.IsLoaded())
            {
                Workspace.Objects.Update(model);
                Workspace.Grids.Update(model);
            }

            Relocated.Raise(this, new ModelFileEventArgs(modelFile));
        }
    }
}
