/*
 * Saves the current view of the 3D model workspace as snapshots kept in the project data, and
 * restores it from them. CreateOrUpdate records a preview image, the measurements and copies of
 * the redline markups. SaveViewAndFiltering then stores, for each model, its part colors and its
 * visibility and selection masks, along with the indicator filters, display mode, camera and clip
 * planes. Load does the reverse and ends by animating the camera. activeSnapshot records which
 * snapshot the workspace now shows: create and load set it, and the workspace Changed handler
 * clears it when Workspace.HasChanged, so loading the same snapshot again after edits is not
 * skipped.
 */
namespace Tekla.Reviewer.ViewModel.ProjectWorkspace {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Drawing;
    using System.Linq;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.Diagnostics;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.Issues;
    using Tekla.Reviewer.ViewModel.Measurements;
    using Tekla.Reviewer.ViewModel.ModelView;
    using Tekla.Reviewer.ViewModel.Settings;
    using Tekla.Reviewer.ViewModel.Snapshots;
    using Tekla.WPF.Composition;

    /// <summary>
    /// Exported through MEF, and all its collaborators arrive as imports, so nothing here works
    /// until composition has set every imported property.
    /// </summary>
    [Export(typeof(SnapshotManager))]
    public sealed class SnapshotManager : IPartImportsSatisfiedNotification {
        /// <summary>
        /// The snapshot the workspace currently matches, or null once the workspace reports a
        /// change; Load uses it to skip reloading the same snapshot.
        /// </summary>
        Snapshot activeSnapshot;

        /// <summary>
        /// Handles the LoadSnapshot command for a snapshot view model by loading the snapshot it
        /// wraps.
        /// </summary>
        [CommandHandler("LoadSnapshot", typeof(SnapshotVM))]
        public void LoadSnapshot(SnapshotVM snapshot) {
            Load(snapshot.Snapshot);
        }

        /// <summary>
        /// The imported properties have public setters for the composition container and private
        /// getters, so only this class reads them.
        /// </summary>
        [Import(typeof(IProjectData))]
        public IProjectData ProjectData {
            private get;
            set;
        }

        [Import(typeof(IDocumentIndicators))]
        public IDocumentIndicators DocumentIndicators {
            private get;
            set;
        }

        [Import(typeof(INoteIndicators))]
        public INoteIndicators NoteIndicators {
            private get;
            set;
        }

        [Import(typeof(IIssueIndicators))]
        public IIssueIndicators IssueIndicators {
            private get;
            set;
        }

        [Import(typeof(IMeasurements))]
        public IMeasurements Measurements {
            private get;
            set;
        }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace {
            private get;
            set;
        }

        [Import(typeof(ModelViewPresentation))]
        public ModelViewPresentation ModelViewPresentation {
            private get;
            set;
        }

        [Import(typeof(ITools))]
        public ITools Tools {
            private get;
            set;
        }

        [Import(typeof(IRedlineMarkups))]
        public IRedlineMarkups RedlineMarkups {
            private get;
            set;
        }

        [Import(typeof(ViewManagement))]
        public ViewManagement ViewManagement {
            private get;
            set;
        }

        /// <summary>
        /// Subscribes only after composition, because Workspace is still null before imports are
        /// satisfied.
        /// </summary>
        public void OnImportsSatisfied() {
            Workspace.Changed += (s, e) => {
                if (Workspace.HasChanged) {
                    activeSnapshot = null;
                }
            };
        }

        /// <summary>
        /// Passing null makes CreateOrUpdate build a new Snapshot and view model.
        /// </summary>
        public SnapshotVM Create() {
            return CreateOrUpdate(null);
        }

        /// <summary>
        /// Captures the current workspace state again into the given view model's existing Snapshot
        /// object.
        /// </summary>
        public void Update(SnapshotVM snapshot) {
            if (snapshot == null) {
                throw new ArgumentNullException("snapshot");
            }

            CreateOrUpdate(snapshot);
        }

        public void Load(Snapshot snapshot) {
            // Does nothing for null or for the snapshot already shown, so repeated load commands
            // cost nothing until the workspace changes.
            if (snapshot != null && activeSnapshot != snapshot) {
                using (new PerformanceTracer("SnapshotManager.Load")) {
                    // Pending workspace work is saved before the view is overwritten by the
                    // snapshot's state.
                    if (Workspace.CanSave) {
                        Workspace.Save();
                    }

                    Tools.Deactivate();

                    // Solid, wireframe and transparent modes are exclusive here; wireframe takes
                    // precedence if both flags are set. Wireframe transparency is raised to at
                    // least 0.2, so a stored 0.05 loads as 0.2 while 0.6 loads unchanged. The level
                    // goes first, as setting it also switches the style.
                    if (!snapshot.Wireframe && !snapshot.Transparent) {
                        ModelViewPresentation.Transparency = 1f;
                        ModelViewPresentation.IsSolid = true;
                    } else if (snapshot.Wireframe) {
                        if (snapshot.TransparencyLevel < 0.2) {
                            ModelViewPresentation.Transparency = 0.2f;
                        } else {
                            ModelViewPresentation.Transparency = (float)snapshot.TransparencyLevel;
                        }
                        ModelViewPresentation.IsWireframe = true;
                    } else if (snapshot.Transparent) {
                        ModelViewPresentation.Transparency = 0.2f;
                        ModelViewPresentation.IsTransparent = true;
                    }
                    // Grids are restored right after the display mode and before the indicators
                    // and part state.
                    SetVisibleGridsIntoView(Workspace, snapshot);

                    ModelViewPresentation.IsGhost = snapshot.Ghost;
                    // Document and note indicator toggles run inside Workspace.SuppressChanges, as
                    // do the clip plane, measurement and redline updates below; issue indicator
                    // flags are set directly.
                    Workspace.SuppressChanges(() => DocumentIndicators.IsEnabled = snapshot.IsDocumentsEnabled);
                    Workspace.SuppressChanges(() => NoteIndicators.IsEnabled = snapshot.IsNotesEnabled);
                    IssueIndicators.IsAssignedEnabled = snapshot.IsAssignedEnabled;
                    IssueIndicators.IsCriticalEnabled = snapshot.IsCriticalEnabled;
                    IssueIndicators.IsIgnoredEnabled = snapshot.IsIgnoredEnabled;
                    IssueIndicators.IsNewEnabled = snapshot.IsNewEnabled;
                    IssueIndicators.IsPendingEnabled = snapshot.IsPendingEnabled;
                    IssueIndicators.IsResolvedEnabled = snapshot.IsResolvedEnabled;

                    // fingerprints[k] holds the link targets of snapshot.PartModels[k], so an
                    // index from either lookup addresses the same slot in PartColors, VisibleParts
                    // and SelectedParts.
                    var fingerprints = snapshot.PartModels.Select(
                        partModel => ProjectData.FindLinkTargets(LinkTypeNames.ModelFingerprints, partModel)).ToArray();

                    var modelColors = new Dictionary<ReferenceObject, Color>();
                    // Starts with every workspace object hidden; only the visible parts of matched
                    // models are taken out, so objects of unmatched models stay hidden.
                    var hidden = Workspace.Objects.ToHashSet();
                    var selected = new HashSet<ReferenceObject>();
                    foreach (Model model in ProjectData.ModelParts.LoadedModels) {
                        // A loaded model is matched to a saved part model by its model file
                        // identifier, else when any of its file fingerprints appears among that part
                        // model's fingerprint link targets; the first match wins, and -1 means the
                        // model was not in the snapshot.
                        int index = Array.IndexOf(snapshot.PartModels, model.ModelFile.Identifier);
                        // The fingerprint search runs only when the identifier lookup failed;
                        // otherwise the empty array skips the loop.
                        foreach (string fingerprint in index > -1 ? new string[0] : model.ModelFile.Fingerprints) {
                            index = fingerprints.IndexOf(f => f.Contains(fingerprint));
                            if (index > -1) {
                                break;
                            }
                        }

                        // The bounds check protects against saved arrays shorter than PartModels,
                        // in which case that model keeps no colors.
                        if (index > -1 && index < snapshot.PartColors.Length) {
                            // Four bytes per part index in A, R, G, B order; part index 2 reads
                            // bytes 8 to 11, and trailing bytes short of four are ignored by the
                            // integer division.
                            for (int i = 0; i < snapshot.PartColors[index].Length / 4; i++) {
                                byte a = snapshot.PartColors[index][(4 * i)];
                                byte r = snapshot.PartColors[index][(4 * i) + 1];
                                byte g = snapshot.PartColors[index][(4 * i) + 2];
                                byte b = snapshot.PartColors[index][(4 * i) + 3];
                                // An all-zero quadruple means no color was stored for that index
                                // (GetColorBytes leaves such parts zero), so it maps to
                                // Color.Empty rather than transparent black.
                                var c = a != 0 || r != 0 || g != 0 || b != 0 ? Color.FromArgb(a, r, g, b) : Color.Empty;
                                foreach (ModelPart part in model.GetParts(i)) {
                                    modelColors[part.ReferenceObject] = c;
                                }
                            }
                        }

                        if (index > -1 && index < snapshot.VisibleParts.Length) {
                            hidden.ExceptWith(GetReferenceObjects(model, snapshot.VisibleParts[index].ToBitArray()));
                        }

                        if (index > -1 && index < snapshot.SelectedParts.Length) {
                            selected.UnionWith(GetReferenceObjects(model, snapshot.SelectedParts[index].ToBitArray()));
                        }
                    }

                    // Hidden and selected sets are replaced wholesale, not merged with the current
                    // workspace state.
                    Workspace.Objects.ReplaceHidden(hidden);
                    Workspace.Objects.ReplaceSelected(selected);
                    // When no model contributed colors, every object is reset to Color.Empty, so
                    // colors from the previous view do not carry over.
                    if (modelColors.Count > 0) {
                        Workspace.Objects.SetColor(modelColors);
                    } else {
                        Workspace.Objects.SetColor(Color.Empty, Workspace.Objects, true);
                    }

                    // Each collection is cleared before the snapshot's items are added, so the
                    // snapshot's lists replace the current ones.
                    Workspace.SuppressChanges(() => {
                        Workspace.ClipPlanes.Clear();
                        foreach (var clipPlane in snapshot.ClippingPlanes) {
                            Workspace.ClipPlanes.Add(clipPlane.Location, clipPlane.Direction);
                        }

                        Measurements.Clear();
                        foreach (Measurement measurement in snapshot.Measurements) {
                            Measurements.Add(measurement);
                        }

                        RedlineMarkups.Clear();
                        foreach (Redline redline in ProjectData.GetRedlines(snapshot)) {
                            RedlineMarkups.Add(redline);
                        }
                    });

                    // The camera moves last, over one second; activeSnapshot is set only after
                    // every step succeeded, so an exception leaves the previous value in place.
                    Workspace.Manipulator.AnimateCamera(snapshot.Camera, TimeSpan.FromSeconds(1d));
                    activeSnapshot = snapshot;
                }
            }
        }

        /// <summary>
        /// Each VisibleGrids entry is a pair of grid Guid string and model file name, matched
        /// against the workspace grids; entries with no match become null. A null VisibleGrids
        /// leaves the grids untouched.
        /// </summary>
        public static void SetVisibleGridsIntoView(IWorkspace workspace, SnapshotBase snapshot) {
            if (snapshot.VisibleGrids != null) {
                var visibleGrids = snapshot.VisibleGrids.Select((visibleGridId) => workspace.Grids
                    .FirstOrDefault((g) => g.Guid.ToString() == visibleGridId[0] && g.ModelFileName == visibleGridId[1])
                ).ToList();

                // Only the first entry is checked for a match. Reference files of grids not in the
                // list are made unavailable first, then those of listed grids are made available,
                // so a file holding both kinds ends available.
                if (visibleGrids.Count > 0 && visibleGrids[0] != null) {
                    var models = workspace.Grids.Except(visibleGrids).Where((g) => g != null && g.ReferenceFile != null).Select((g) => g.ReferenceFile).Distinct();
                    models.ForEach((file) => { workspace.Grids.SetAvailable(file, false); });

                    var referenceFiles = visibleGrids.Where((g) => g != null && g.ReferenceFile != null).Select((g) => g.ReferenceFile).Distinct();
                    referenceFiles.ForEach((file) => { workspace.Grids.SetAvailable(file, true); });
                    workspace.Grids.Unhide(visibleGrids);
                    workspace.Grids.Hide(workspace.Grids.Where((grid) => !visibleGrids.Contains(grid)));
                }
                else {
                    if (workspace.Grids.Any()) {
                        IEnumerable<ReferenceFile> referenceFiles = workspace.Grids
                            .Where(g => g != null && g.ReferenceFile != null)
                            .Select(g => g.ReferenceFile).Distinct();
                        referenceFiles.ForEach((file) => { workspace.Grids.SetAvailable(file, false); });
                        workspace.Grids.HideAll();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the snapshot's redlines with their links, then the snapshot's own links and the
        /// snapshot itself.
        /// </summary>
        public void Remove(Snapshot snapshot) {
            if (snapshot == null) {
                throw new ArgumentNullException("snapshot");
            }

            // ToArray takes the redline list before ProjectData.Redlines is modified inside the
            // loop.
            foreach (Redline redline in ProjectData.GetRedlines(snapshot).ToArray()) {
                ProjectData.RemoveLinks(redline.Identifier);
                ProjectData.Redlines.Remove(redline);
            }

            ProjectData.RemoveLinks(snapshot.Identifier);
            ProjectData.Snapshots.Remove(snapshot);
        }

        /// <summary>
        /// Shared by Create and Update: tools are deactivated first so no tool in progress ends up
        /// in the captured state.
        /// </summary>
        private SnapshotVM CreateOrUpdate(SnapshotVM snapshot) {
            Tools.Deactivate();
            var vm = snapshot ?? new SnapshotVM(new Snapshot());
            ProjectData.Snapshots.Add(vm.Snapshot);

            // The preview is rendered at SnapshotSettings.LargeSize from the workspace as it
            // stands.
            vm.PreviewImage = Workspace.RenderToBitmap(SnapshotSettings.LargeSize, null);

            vm.Snapshot.Measurements = Measurements.ToArray();

            // Each live markup is cloned under a fresh identifier and added to the project, so the
            // snapshot owns copies that later markup edits do not change.
            var clonedRedlines = new List<Redline>();
            RedlineMarkups.ForEach(redline => {
                var clone = (Redline)redline.Clone();
                clone.Identifier = Primitive.CreateIdentifier(Redline.LibraryName);
                clonedRedlines.Add(clone);
                ProjectData.Redlines.Add(clone);
            });
            ProjectData.SetRedlines(vm.Snapshot, clonedRedlines);

            SaveViewAndFiltering(vm.Snapshot);
            // The new or updated snapshot now matches the workspace, so loading it straight away
            // is a no-op.
            activeSnapshot = vm.Snapshot;
            return vm;
        }

        /// <summary>
        /// Compares only the camera, within tolerance, and the transparent and wireframe flags;
        /// colors, visibility, grids and indicators are not checked.
        /// </summary>
        public bool SettingsEquals(Snapshot snapshot) {
            if (snapshot == null) {
                throw new ArgumentNullException("snapshot");
            }

            return Workspace.Camera.EqualsWithTolerance(snapshot.Camera) &&
                ModelViewPresentation.IsTransparent == snapshot.Transparent &&
                ModelViewPresentation.IsWireframe == snapshot.Wireframe;
        }

        /// <summary>
        /// SortedList keys all three lists by model file identifier, so Keys and each Values array
        /// come out in the same order and the stored arrays stay parallel. SortedList.Add throws if
        /// two loaded models share an identifier.
        /// </summary>
        private void SaveViewAndFiltering(Snapshot snapshot) {
            var colors = new SortedList<string, byte[]>();
            var visibles = new SortedList<string, byte[]>();
            var selections = new SortedList<string, byte[]>();
            foreach (var model in ProjectData.ModelParts.LoadedModels) {
                colors.Add(model.ModelFile.Identifier, GetColorBytes(model));
                visibles.Add(model.ModelFile.Identifier, GetVisibilityMask(model).ToByteArray());
                selections.Add(model.ModelFile.Identifier, GetSelectionMask(model).ToByteArray());
            }

            // Only the grids currently visible are recorded, as identifier pairs that
            // SetVisibleGridsIntoView reads back.
            snapshot.CreateVisibleGrids(Workspace.Grids.Visible.ToArray() as IGrid[]);

            snapshot.PartModels = visibles.Keys.ToArray();
            snapshot.PartColors = colors.Values.ToArray();
            snapshot.VisibleParts = visibles.Values.ToArray();
            snapshot.SelectedParts = selections.Values.ToArray();

            snapshot.IsAssignedEnabled = this.IssueIndicators.IsAssignedEnabled;
            snapshot.IsCriticalEnabled = this.IssueIndicators.IsCriticalEnabled;
            snapshot.IsIgnoredEnabled = this.IssueIndicators.IsIgnoredEnabled;
            snapshot.IsNewEnabled = this.IssueIndicators.IsNewEnabled;
            snapshot.IsPendingEnabled = this.IssueIndicators.IsPendingEnabled;
            snapshot.IsResolvedEnabled = this.IssueIndicators.IsResolvedEnabled;
            snapshot.IsNotesEnabled = NoteIndicators.IsEnabled;
            snapshot.IsDocumentsEnabled = DocumentIndicators.IsEnabled;

            snapshot.Transparent = ModelViewPresentation.IsTransparent;
            snapshot.Wireframe = ModelViewPresentation.IsWireframe;
            snapshot.Ghost = ModelViewPresentation.IsGhost;

            snapshot.Camera.CopyFrom(Workspace.Camera);
            snapshot.ClippingPlanes = Enumerable.Select(Workspace.ClipPlanes, (i) => new ClipPlane(i)).ToArray();
            // The raw transparency level is stored; Load raises it to at least 0.2 for wireframe.
            snapshot.TransparencyLevel = ModelViewPresentation.Transparency;
        }

        /// <summary>
        /// Translates a bit mask over part indices back into the workspace reference objects of
        /// those parts.
        /// </summary>
        private static IEnumerable<ReferenceObject> GetReferenceObjects(Model model, System.Collections.BitArray mask) {
            return model.GetParts(mask).Select(i => i.ReferenceObject);
        }

        /// <summary>
        /// Sized (MaximumIndex + 1) * 4 so every part index has a slot; with MaximumIndex 9 the
        /// array has 40 bytes and part index 3 writes bytes 12 to 15.
        /// </summary>
        private byte[] GetColorBytes(Model model) {
            byte[] bytes = new byte[(model.MaximumIndex + 1) * 4];
            foreach (ModelPart part in model.Parts) {
                int i = part.Index * 4;
                Color color;
                // Parts with no color assigned keep four zero bytes, which Load reads as
                // Color.Empty.
                if (Workspace.Objects.GetColor(part.ReferenceObject, out color)) {
                    bytes[i++] = color.A;
                    bytes[i++] = color.R;
                    bytes[i++] = color.G;
                    bytes[i++] = color.B;
                }
            }

            return bytes;
        }

        /// <summary>
        /// Sets a bit for each part whose reference object is visible in the workspace, by way of
        /// model.GetBits.
        /// </summary>
        private System.Collections.BitArray GetVisibilityMask(Model model) {
            IEnumerable<ModelPart> visibleModelParts = model.Parts.Where(part => Workspace.Objects.IsVisible(part.ReferenceObject));
            return model.GetBits(visibleModelParts);
        }

        /// <summary>
        /// A part counts as selected only if it is also visible, so hidden selected parts are not
        /// stored as selected.
        /// </summary>
        private System.Collections.BitArray GetSelectionMask(Model model) {
            IEnumerable<ModelPart> selectedModelParts = model.Parts.Where(part => Workspace.Objects.IsVisible(part.ReferenceObject) && Workspace.Objects.IsSelected(part.ReferenceObject));
            return model.GetBits(selectedModelParts);
        }
    }
}
