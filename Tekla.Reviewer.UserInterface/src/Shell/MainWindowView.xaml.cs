/*
 * Shows one of three main views in the template's content presenter, chosen by the CurrentViewType
 * dependency property. OnApplyTemplate finds the presenter and shows the view for the current
 * type; later changes to the property swap the content through the property-changed callback. The
 * views, the view model, the importer, the project list and the right panel all arrive by MEF
 * import. During drag-and-drop, drag-over reports no effect, while preview drag enter inspects the
 * dragged data. It then switches to the project library, or to the active project's workspace with
 * the notes or documents panel.
 */
namespace Tekla.Reviewer.UserInterface.Shell
{
    using System;
    using System.Linq;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using ViewModel.ProjectWorkspace;
    using ViewModel.Shell;
    using Contracts;
    using Online;
    using ProjectWorkspace;
    using Tekla.WPF.Controls;
    using DataFoundation = Tekla.ModelSharingFoundation.Data;
    using ViewModel.Entities;
    using Primitives;

    [TemplatePart(Name = ElementContentHost, Type = typeof(ContentPresenter))]
    [Export(typeof(MainWindowView))]
    [Export(typeof(IMainWindowView))]
    internal class MainWindowView : Control, IMainWindowView
    {
        private const string ElementContentHost = "PART_ContentHost";

        /// <summary>
        /// Defaults to Undefined, for which GetView returns null, so the presenter stays empty
        /// until a real view type is set.
        /// </summary>
        public static readonly DependencyProperty CurrentViewTypeProperty = DependencyProperty.Register(
            "CurrentViewType",
            typeof(MainWindowViewType),
            typeof(MainWindowView),
            new PropertyMetadata(MainWindowViewType.Undefined, OnCurrentViewTypePropertyChanged));

        /// <summary>
        /// Null until OnApplyTemplate finds the PART_ContentHost presenter; property changes made
        /// before that are caught up when the template is applied.
        /// </summary>
        private ContentPresenter _contentHost;

        static MainWindowView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MainWindowView),
                new FrameworkPropertyMetadata(typeof(MainWindowView)));
        }

        [Import(typeof(MainWindowVM))]
        public MainWindowVM ViewModel { get; set; }

        [Import(typeof(IWebBrowserView))]
        public IWebBrowserView WebBrowserView { get; set; }

        [Import(typeof(ProjectLibraryView))]
        public ProjectLibraryView ProjectLibraryView { get; set; }

        [Import(typeof(WorkspaceView))]
        public WorkspaceView WorkspaceView { get; set; }

        [Import(typeof(IProjects))]
        public IProjects Projects { private get; set; }

        [Import(typeof(IImporting))]
        public IImporting Importer { get; set; }

        [Import(typeof(IRightPanel))]
        public IRightPanel RightPanel { get; set; }
        
        public MainWindowViewType CurrentViewType
        {
            get => (MainWindowViewType)GetValue(CurrentViewTypeProperty);
            set => SetValue(CurrentViewTypeProperty, value);
        }

        private static void OnCurrentViewTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Skips the update while the template has not been applied, because there is no
            // presenter yet.
            if (sender is MainWindowView mainWindowView && mainWindowView._contentHost != null && e.OldValue != e.NewValue)
            {
                var viewType = (MainWindowViewType)e.NewValue;
                mainWindowView._contentHost.Content = mainWindowView.GetView(viewType);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _contentHost = Template.FindName(ElementContentHost, this) as ContentPresenter;
            if (_contentHost != null)
            {
                // Applies whatever view type was set before the template existed.
                _contentHost.Content = GetView(CurrentViewType);
            }
        }

        /// <summary>
        /// Maps a view type to the matching imported view instance; Undefined or any other value
        /// gives null.
        /// </summary>
        public object GetView(MainWindowViewType type)
        {
            object viewObject = null;
            switch (type)
            {
                case MainWindowViewType.ProjectLibrary:
                    viewObject = ProjectLibraryView;
                    break;

                case MainWindowViewType.ProjectWorkspace:
                    viewObject = WorkspaceView;
                    break;

                case MainWindowViewType.WebBrowser:
                    viewObject = WebBrowserView;
                    break;
            }

            return viewObject;
        }

        /// <summary>
        /// Every drag over this control reports no drop effect and is marked handled before the
        /// base handler runs.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;

            base.OnDragOver(e);
        }

        /// <summary>
        /// Acts only when the dragged data is a supported kind and the main window allows drops;
        /// the view switch happens on preview enter, as soon as the drag comes in.
        /// </summary>
        protected override void OnPreviewDragEnter(DragEventArgs e)
        {
            if (DataObjectHelper.IsDroppedDataSupported(e.Data) && Application.Current.MainWindow.AllowDrop)
            {
                // For each memory-stream tuple from the drag data, records the importer's type for
                // the first item and for the second item, with a null second item kept as an empty
                // path; only streamType is read below.
                var typeInformation = DataObjectHelper.GetMemoryStreams(e.Data)
                                                      .Select(tuple => new { tuple, streamType = Importer.GetImportedType(tuple.Item1)})
                                                      .Select(d => new { d, pathType = Importer.GetImportedType(d.tuple.Item2)})
                                                      .Select(d => new { d, path = d.d.tuple.Item2 ?? string.Empty })
                                                      .Select(d => new {streamType = d.d.d.streamType, pathType = d.d.pathType, path = d.path})
                                                      .ToList();

                // All projects means the library is shown. All is true for an empty list, so data
                // that yields no streams also lands here.
                if (typeInformation.All(t => t.streamType == typeof(Primitives.Project)))
                {
                    ViewModel.ActivateProjectLibraryTab();
                }
                else if (Projects.ActiveProject != null)
                {
                    // This needs an active project and no stream of the unsupported-format type.
                    // An all-notes drag then shows the notes panel, and any other mix shows the
                    // documents panel.
                    if (typeInformation.All(t => t.streamType != typeof(NotSupportedProjectFormat)))
                    {
                        ViewModel.ActivateProjectWorkspaceTab(Projects.ActiveProject);

                        if (typeInformation.All(t => t.streamType == typeof(Note)))
                        {
                            RightPanel.ActivateNotesView();
                        }
                        else
                        {
                            RightPanel.ActivateDocumentsView();
                        }
                    }
                }
            }

            base.OnPreviewDragEnter(e);
        }
    }
}
