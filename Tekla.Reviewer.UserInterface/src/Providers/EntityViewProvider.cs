/*
 * Supplies views for ModelPart items; the host finds it by its MEF export with the services
 * imported before use. GetView builds two view models for the part, one for its associations fed
 * by the project data, workspace, the note, document and issue indicators and their lists, and one
 * for its properties, then hands both with the project data to a new EntityView. The header is the
 * part's Name as a plain value, not a binding, so it does not follow later renames.
 */
namespace Tekla.Reviewer.UserInterface.Providers
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.UserInterface.Contracts;
    using Tekla.Reviewer.UserInterface.PrimitiveViews;
    using Tekla.Reviewer.ViewModel.Documents;
    using Tekla.Reviewer.ViewModel.Entities.Entity;
    using EntityPropertiesViewModel = Tekla.Reviewer.ViewModel.Entities.Entity.EntityPropertiesViewModel;
    using IDocumentIndicators = Tekla.Reviewer.IDocumentIndicators;
    using IIssueIndicators = Tekla.Reviewer.ViewModel.Issues.IIssueIndicators;
    using INoteIndicators = Tekla.Reviewer.INoteIndicators;
    using IProjectData = global::Tekla.Reviewer.IProjectData;
    using IssueList = Tekla.Reviewer.ViewModel.Issues.IssueList;
    using ModelPart = Tekla.Reviewer.ModelPart;
    using NoteList = Tekla.Reviewer.ViewModel.Notes.NoteList;

    [Export(typeof(IPrimitiveViewProvider))]
    internal class EntityViewProvider : IPrimitiveViewProvider
    {
        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }

        [Import(typeof(INoteIndicators))]
        public INoteIndicators NoteIndicators { private get; set; }

        [Import(typeof(IDocumentIndicators))]
        public IDocumentIndicators DocumentIndicators { private get; set; }

        [Import(typeof(IIssueIndicators))]
        public IIssueIndicators IssueIndicators { private get; set; }

        [Import(typeof(NoteList))]
        public NoteList NoteList { private get; set; }

        [Import(typeof(IssueList))]
        public IssueList IssueList { private get; set; }

        [Import(typeof(DocumentList))]
        public DocumentList DocumentList { private get; set; }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        /// <summary>
        /// Only ModelPart items qualify; GetView and GetHeaderBinding cast without checking, so
        /// callers are expected to ask here first.
        /// </summary>
        public bool CanProvideView(object item)
        {
            return item is ModelPart;
        }

        public UIElement GetView(object item)
        {
            // Each call builds fresh view models, so every view of a part keeps its own
            // associations and properties state.
            var entityAssociations = new EntityAssociationsListViewModel((ModelPart)item, ProjectData, Workspace, NoteIndicators, DocumentIndicators, IssueIndicators, IssueList, DocumentList, NoteList);
            var entityProperties = new EntityPropertiesViewModel((ModelPart)item);
            return new EntityView(entityAssociations, entityProperties, ProjectData);
        }

        public object GetHeaderBinding(object item)
        {
            return (item as ModelPart).Name;
        }
    }
}
