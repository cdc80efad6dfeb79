using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using Tekla.Principal;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents all data associated with a project and methods for manipulating that data.
    /// </summary>
    public interface IProjectData
    {
        /// <summary>
        /// Adds a link to the specified project.
        /// </summary>
        /// <param name="linkTypeName">Name of the link type.</param>
        /// <param name="fromIdentifier">The from unique identifier.</param>
        /// <param name="toIdentifier">To unique identifier.</param>
        void AddLink(string linkTypeName, string fromIdentifier, string toIdentifier);

        /// <summary>
        /// Removes a link.
        /// </summary>
        /// <param name="linkTypeName">Name of the link type.</param>
        /// <param name="fromIdentifier">The from unique identifier.</param>
        /// <param name="toIdentifier">To unique identifier.</param>
        void RemoveLink(string linkTypeName, string fromIdentifier, string toIdentifier);

        /// <summary>
        /// Removes all links with the specified unique identifier as target.
        /// </summary>
        /// <param name="toIdentifier">The target unique identifier.</param>
        void RemoveLinks(string toIdentifier);

        /// <summary>
        /// Updates all links with the specified unique identifier and link type as source.
        /// </summary>
        /// <param name="linkTypeName">Name of the link type.</param>
        /// <param name="fromIdentifier">The from unique identifier.</param>
        /// <param name="toIdentifiers">The to unique identifiers.</param>
        void UpdateLinks(string linkTypeName, string fromIdentifier, IEnumerable<string> toIdentifiers);

        /// <summary>
        /// Returns all unique references that link to the specified unique identifier with the specified link type.
        /// </summary>
        /// <param name="linkTypeName">Name of the link type.</param>
        /// <param name="toIdentifier">To unique identifier.</param>
        /// <returns></returns>
        IEnumerable<string> FindLinkSources(string linkTypeName, string toIdentifier);

        /// <summary>
        /// Returns all unique references that the specified unique identifier links to with the specified link type.
        /// </summary>
        /// <param name="linkTypeName">Name of the link type.</param>
        /// <param name="fromIdentifier">The from unique identifier.</param>
        /// <returns></returns>
        IEnumerable<string> FindLinkTargets(string linkTypeName, string fromIdentifier);

        /// <summary>
        /// Gets the active project.
        /// </summary>
        Project ActiveProject { get; }

        /// <summary>
        /// Gets the comments.
        /// </summary>
        IComments Comments { get; }

        /// <summary>
        /// Gets the constraints.
        /// </summary>
        IConstraints Constraints { get; }

        /// <summary>
        /// Gets the document files.
        /// </summary>
        IDocumentFiles DocumentFiles { get; }

        /// <summary>
        /// Gets the issues.
        /// </summary>
        IIssues Issues { get; }

        /// <summary>
        /// Gets the links.
        /// </summary>
        ILinks Links { get; }

        /// <summary>
        /// Gets the model files.
        /// </summary>
        IModelFiles ModelFiles { get; }

        /// <summary>
        /// Gets the model groups.
        /// </summary>
        IModelGroups ModelGroups { get; }

        /// <summary>
        /// Gets the model parts.
        /// </summary>
        IModelParts ModelParts { get; }

        /// <summary>
        /// Gets the notes.
        /// </summary>
        INotes Notes { get; }

        /// <summary>
        /// Gets the redlines.
        /// </summary>
        IRedlines Redlines { get; }

        /// <summary>
        /// Gets the snapshots.
        /// </summary>
        ISnapshots Snapshots { get; }

        /// <summary>
        /// Gets the persons.
        /// </summary>
        IPersons Persons { get; }

        /// <summary>
        /// Gets the user properties.
        /// </summary>
        IUserProperties UserProperties { get; }

        /// <summary>
        /// Gets the view groups.
        /// </summary>
        IViewGroups ViewGroups { get; }

        /// <summary>
        /// Gets the views.
        /// </summary>
        IViews Views { get; }

        /// <summary>
        /// Gets or sets the teklaprincipal.
        /// </summary>
        [Import(typeof(ITeklaPrincipal))]
        ITeklaPrincipal Principal { get; set; }
    }

}
