/*
 * Supplies views for Note items; the host finds this provider by its MEF export and fills the
 * imported services before use. CanProvideView gates both other methods, which throw
 * NotSupportedException for anything else. GetView wraps the note in a NoteVM built from the
 * snapshot manager, the principal's identity, the workspace, project data and usage reporting, and
 * keeps that view model told whether the view is shown. GetHeaderBinding gives a one-way binding
 * to the note's Text.
 */
namespace Tekla.Reviewer.UserInterface.Notes
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Data;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.Network.Services.Reporting;
    using Tekla.Principal;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.UserInterface.Contracts;
    using Tekla.Reviewer.ViewModel.Notes;
    using Tekla.Reviewer.ViewModel.ProjectWorkspace;
    using IProjectData = global::Tekla.Reviewer.IProjectData;
    using SnapshotManager = Tekla.Reviewer.ViewModel.ProjectWorkspace.SnapshotManager;

    [Export(typeof(IPrimitiveViewProvider))]
    internal class NoteViewProvider : IPrimitiveViewProvider
    {
        [Import(typeof(ITeklaPrincipal))]
        public ITeklaPrincipal Principal { private get; set; }
        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }
        [Import(typeof(SnapshotManager))]
        public SnapshotManager SnapshotManager { private get; set; }
        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }
        [Import(typeof(IRightPanel))]
        public IRightPanel RightPanel { private get; set; }
        [Import(typeof(INoteUsageReporting))]
        public INoteUsageReporting NoteUsageReporting { get; set; }

        public bool CanProvideView(object item)
        {
            return item is Note;
        }

        public UIElement GetView(object item)
        {
            if (!CanProvideView(item))
            {
                throw new NotSupportedException("Only notes are supported");
            }

            var view = new NoteView { DataContext = new NoteVM(item as Note, SnapshotManager, Principal.Identity, Workspace, ProjectData, NoteUsageReporting) };
            // Each visibility change is copied to IsViewVisible so the view model knows when the
            // note is on screen; the handler reads the captured view, and the null checks skip a
            // view whose DataContext is not a NoteVM.
            view.IsVisibleChanged += (s, e) =>
            {
                var noteView = s as NoteView;
                if (noteView != null && noteView.DataContext != null)
                {
                    var vm = view.DataContext as NoteVM;
                    if (vm != null)
                    {
                        vm.IsViewVisible = view.IsVisible;
                    }
                }
            };
            return view;
        }

        public object GetHeaderBinding(object item)
        {
            if (!CanProvideView(item))
            {
                throw new NotSupportedException("Only notes are supported");
            }

            // Binding to the note itself rather than copying Text lets the header follow the text
            // as far as the note reports its changes.
            return new Binding("Text") { Source = item, Mode = BindingMode.OneWay, NotifyOnSourceUpdated = true};
        }
    }
}
