/*
 * Ties the view model to project switching by subscribing handlers to ProjectManagement and
 * model-part events once MEF has set the imports. Activating resets views, indicators, panels and
 * every IResetToDefault component, and restores the issue filter flags from the project's user
 * properties. Deactivating writes those flags back. Activated points the model cache at the
 * project folder, groups ungrouped model files and hands each file to ModelParts. Loaded and
 * Removing keep workspace objects and grids in step with the parts, and Ready zooms to fit.
 * Deactivated clears parts, tools, measurements, markups, the command log and pending issue work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Documents;
using Tekla.Reviewer.ViewModel.Entities;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.ViewModel.Measurements;
using Tekla.Reviewer.ViewModel.Models;
using Tekla.Reviewer.ViewModel.ProjectWorkspace;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.WPF.Composition;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel.Shell;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    [SystemComponent]
    class SwitchProject : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// MEF calls this after all imports are set, which is why the handlers are attached here
        /// and not in the constructor, where the imported properties would still be null.
        /// </summary>
        public void OnImportsSatisfied()
        {
            ProjectManagement.Activating += (s, e) =>
            {
                ModelView.DeleteDefaultView();
                // Deleting first means the view is replaced rather than created a second time
                // alongside one left by the previous project.
                ModelView.CreateDefaultView();

                //issue
                IssueIndicators.IsEnabled              = true;
                // These per-project filter states are the same six flags that the Deactivating
                // handler below saves.
                IssueIndicators.IsNewEnabled           = ProjectData.UserProperties.NewConflictsVisible;
                IssueIndicators.IsPendingEnabled       = ProjectData.UserProperties.PendingConflictsVisible;
                IssueIndicators.IsAssignedEnabled      = ProjectData.UserProperties.AssignedConflictsVisible;
                IssueIndicators.IsCriticalEnabled      = ProjectData.UserProperties.CriticalConflictsVisible;
                IssueIndicators.IsResolvedEnabled      = ProjectData.UserProperties.ResolvedConflictsVisible;
                IssueIndicators.IsIgnoredEnabled       = ProjectData.UserProperties.IgnoredConflictsVisible;

                //Notes
                NoteIndicators.IsEnabled = true;

                //Documents
                DocumentIndicators.IsEnabled = true;

                RightPanel.ActivateObjectsView();
                RightPanel.CloseAll();

                // Every exported IResetToDefault is reset, so components not named here also start
                // from defaults for the new project.
                foreach (IResetToDefault defaults in ResetToDefault)
                    defaults.ResetToDefault();
            };

            ProjectManagement.Activated += (s, e) =>
            {
                MainWindowVM.ViewType = MainWindowViewType.Workspace;

                // Add caches
                ModelParts.CacheDirectory = Path.Combine(e.Project.DirectoryPath, Project.CacheFolder);

                Application app = Application.Current;
                // The group is made only when model files exist but no group does. For example, 3
                // files and 0 groups gives one group named from the Common.Models resource that
                // holds all 3 files. With 0 files, no empty group is created.
                if (ProjectData.ModelGroups.Count == 0 && ProjectData.ModelFiles.Count > 0)
                {
                    IModelGroups    c = ProjectData.ModelGroups;
                    ModelGroup      g = new ModelGroup { Name = app.FindStringResource("Common.Models") };
                    c.Add(g);
                    // First() is the group just added, because the collection was empty before
                    // Add.
                    SetChildModelFiles(ProjectData.ModelGroups.First(), ProjectData.ModelFiles);
                }

                // Each file goes to ModelParts, and the Loaded handler below adds the loaded
                // geometry and grids to the workspace.
                foreach (var modelFile in ProjectData.ModelFiles)
                    ModelParts.Add(modelFile);

                // ModelList.Add() runs only for an active project that has no model files and
                // whose shared project folder does not exist on disk.
                if (ProjectData.ModelFiles.Count == 0 && ProjectData.ActiveProject != null && !Directory.Exists(ProjectData.ActiveProject.SharedProjectFolder))
                    ModelList.Add();
            };

            ModelParts.Loaded += (s, e) =>
            {
                Workspace.Objects.Add(e.Value);
                Workspace.Grids.Add(e.Value);
                Color color;
                // Colors are re-read for every part, not only the one just loaded. When GetColor
                // finds a workspace color, it becomes both the custom and the default color;
                // otherwise the part's colors stay unchanged.
                foreach (ModelPart mp in ModelParts.Parts)
                {
                    if (Workspace.Objects.GetColor(mp.ReferenceObject, out color))
                    {
                        mp.CustomColor = color;
                        mp.DefaultColor = color;
                    }
                }
            };

            ModelParts.Removing  += (s, e) =>
            {
                Workspace.Objects.Remove(e.Value.ReferenceFile);
                // ToList copies the associated grids first, so removing them does not change the
                // sequence being enumerated.
                Workspace.Grids.GetAssociatedGrids(e.Value.ReferenceFile).ToList().ForEach(Workspace.Grids.Remove);
            };

            ModelParts.Ready += (s, e) =>
            {
                Workspace.ZoomToWorldArea();
                ((Tekla.Undo.IUndo)Workspace).DiscardUndoHistory(int.MaxValue, int.MaxValue);
            };

            // This handler mirrors the Activating handler: the current filter flags are stored in
            // user properties so the next activation of the project restores them.
            ProjectManagement.Deactivating += (s, e) =>
            {
                //issue
                ProjectData.UserProperties.NewConflictsVisible      = IssueIndicators.IsNewEnabled;
                ProjectData.UserProperties.PendingConflictsVisible  = IssueIndicators.IsPendingEnabled;
                ProjectData.UserProperties.AssignedConflictsVisible = IssueIndicators.IsAssignedEnabled;
                ProjectData.UserProperties.CriticalConflictsVisible = IssueIndicators.IsCriticalEnabled;
                ProjectData.UserProperties.ResolvedConflictsVisible = IssueIndicators.IsResolvedEnabled;
                ProjectData.UserProperties.IgnoredConflictsVisible  = IssueIndicators.IsIgnoredEnabled;
            };

            ProjectManagement.Deactivated += (s, e) =>
            {
                ModelView.DeleteDefaultView();

                ProjectData.ModelParts.Clear();
                // The cache directory is emptied after the parts are cleared, and the Activated
                // handler sets it again for the next project.
                ProjectData.ModelParts.CacheDirectory = String.Empty;
                // forceSynchronous makes the entity list reflect the cleared parts before the rest
                // of this handler runs.
                EntityList.Refresh(forceSynchronous: true);

                Tools.Deactivate();
                Measurements.Clear();
                RedlineMarkups.Clear();
                CommandLog.Clear();
                IssueManagement.CancelAll();

                // Only the workspace view falls back to the project library; any other view type
                // is left as it is.
                if (MainWindowVM.ViewType == MainWindowViewType.Workspace)
                    MainWindowVM.ViewType = MainWindowViewType.ProjectLibrary;
            };
        }

        #region Imports

        [Import(typeof(EntityList))]
        public EntityList EntityList { get; set; }

        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { get; set; }

        /// <summary>
        /// Private getters make these imports write-only from outside: MEF sets them and only this
        /// class reads them.
        /// </summary>
        [Import(typeof(ProjectManagement))]
        public ProjectManagement ProjectManagement { private get; set; }

        [Import(typeof(ModelList))]
        public ModelList ModelList { get; set; }

        [Import(typeof(IModelView))]
        public IModelView ModelView { private get; set; }

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { get; set; }

        [Import(typeof(IRightPanel))]
        public IRightPanel RightPanel { private get; set; }

        [Import(typeof(Shell.MainWindowVM))]
        public Shell.MainWindowVM MainWindowVM { get; set; }

        [Import(typeof(CommandLog))]
        public CommandLog CommandLog { private get; set; }

        [Import(typeof(IMeasurements))]
        public IMeasurements Measurements { private get; set; }

        /// <summary>
        /// ImportMany collects every exported IResetToDefault, which the Activating handler resets
        /// in turn.
        /// </summary>
        [ImportMany(typeof(IResetToDefault))]
        public IEnumerable<IResetToDefault> ResetToDefault { private get; set; }

        [Import(typeof(IssueManagement))]
        public IssueManagement IssueManagement { get; set; }

        [Import(typeof(IIssueIndicators))]
        public IIssueIndicators IssueIndicators { private get; set; }

        [Import(typeof(INoteIndicators))]
        public INoteIndicators NoteIndicators { private get; set; }

        [Import(typeof(IDocumentIndicators))]
        public IDocumentIndicators DocumentIndicators { private get; set; }

        [Import(typeof(IRedlineMarkups))]
        public IRedlineMarkups RedlineMarkups { private get; set; }

        [Import(typeof(ITools))]
        public ITools Tools { private get; set; }

        #endregion
        

        /// <summary>
        /// Both arguments are checked for null before UpdateLinks receives the group's identifier
        /// and the file identifiers under the ModelFiles link type.
        /// </summary>
        public void SetChildModelFiles(ModelGroup modelGroup, IEnumerable<ModelFile> modelFiles)
        {
            if (modelGroup == null)
                throw new ArgumentNullException("modelGroup");
            if (modelFiles == null)
                throw new ArgumentNullException("modelFiles");

            ProjectData.UpdateLinks(LinkTypeNames.ModelFiles, modelGroup.Identifier, modelFiles.Select(i => i.Identifier));
        }
    }
}
