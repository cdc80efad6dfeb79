namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics {
    using System.Collections.Generic;
    using System.Drawing;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.ModelSharingFoundation.GeometricModel;

    /// <summary>
    /// Interface to access markup's content of a 3D workspace.
    /// </summary>
    public interface IWorkspaceMarkups : IVisualState<IMarkup>,
        IEnumerable<IMarkup> {

        /// <summary>
        /// Removes all markups from the collection.
        /// </summary>
        void Clear();

        /// <summary>
        /// Adds a markup entity to the collection.
        /// </summary>
        /// <param name="type">Markup entity type of markup entity.</param>
        /// <param name="markup">MarkupEntity that needs to be added to the collection.</param>
        /// <param name="state">State of Markup.</param>
        /// <returns>Added Markup.</returns>
        IMarkup Add(MarkupEntityType type, MarkupEntity markup, VisualState ? state = VisualState.Visible);

        /// <summary>
        /// Adds a markup entity.
        /// </summary>
        /// <param name="color">Color of Markup.</param>
        /// <param name="normal">MarkupEntity that needs to be added to the collection.</param>
        /// <param name="state">State of Markup.</param>
        /// <returns>Added Markup.</returns>
        IMarkup Add(Color color, MarkupEntity normal, VisualState state = VisualState.Visible);

        /// <summary>
        /// Removes markup from a collection.
        /// </summary>
        /// <param name="markup">Specified markup that needs to be removed from the collection.</param>
        void Remove(IMarkup markup);

        /// <summary>
        /// Removes a list of markups from a collection.
        /// </summary>
        /// <param name="markupsToRemove">List of markups that needs to be removed from the collection.</param>
        void Remove(IEnumerable<IMarkup> markupsToRemove);

        /// <summary>
        /// Indicates if the specified markup is contained in the collection.
        /// </summary>
        /// <param name="markup">Specific inputObserver that needs to be added to the collection.</param>
        /// <returns>True if the specified markup is contained. Otherwise false.</returns>
        bool Contains(IMarkup markup);

        /// <summary>
        /// Gets the number of markups.
        /// </summary>
        int Count { get; }
    }
}
