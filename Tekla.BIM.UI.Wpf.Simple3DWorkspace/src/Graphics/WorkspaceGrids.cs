/*
 * Holds the grid objects built from reference files and shows or hides them in one view. Add
 * builds one WorkspaceGrid per distinct grid-axis object in a file, after dropping grids
 * previously loaded under the same model file name. Update, SetAvailable, Remove and Clear act on
 * existing grids by reference file or by identity. A grid is attached to the view only while
 * visible, and a non-null GridPlane marks it as attached. Changes go through RaiseChanged: new
 * grids in the first argument, changed grids in the second, removed grids in the third.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using View = Tekla.ModelSharingFoundation.GeometricModel.View;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    internal sealed class WorkspaceGrids : WorkspaceVisualState<IGrid>, IWorkspaceGrids
    {
        /// <summary>
        /// A set, so each grid is stored at most once; enumeration order is not defined.
        /// </summary>
        private readonly HashSet<WorkspaceGrid> grids = new HashSet<WorkspaceGrid>();
        private readonly View view;
        private readonly WorkspacePresentationStyle presentationStyle;

        /// <exception cref="ArgumentNullException"></exception>
        public WorkspaceGrids(View view, WorkspacePresentationStyle presentationStyle)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            if (presentationStyle == null)
            {
                throw new ArgumentNullException("presentationStyle");
            }

            this.view = view;
            this.presentationStyle = presentationStyle;
        }

        public void Add(ReferenceFile referenceFile, AffineTransform3 transform, string modelFileName)
        {
            // Reloading a model file first removes its old grids through Remove, which detaches
            // each one and raises its own change. ToList snapshots the matches so the set is not
            // modified while it is being queried.
            if (grids.Any(g => g.ModelFileName == modelFileName))
            {
                grids.Where(g => g.ModelFileName == modelFileName).ToList().ForEach(Remove);
            }

            // Materialized once, because the entries are scanned here and also passed to every
            // WorkspaceGrid constructor.
            IList<ReferenceObjectAttributeEntry> attributes = referenceFile.AttributeCollection.ToList();
            
            // Find all grid axis attribute entries
            var guids = attributes.Where(entry => entry.AttributeValue is Ifc2X3GridAxis)
                                  .Select(entry => entry.ReferenceObject.ReferenceObjectGuid).Distinct();

            // Holds only the grids created in this call, for the single notification at the end.
            var currentGrids = new List<WorkspaceGrid>();

            // Create grid axis instances and store them
            foreach (ReferenceObjectGuid guid in guids)
            {
                // Rebuilt on each pass, so every new grid sees the NumberLetterFound values of the
                // non-regular grids already built for this model file, including grids added
                // earlier in this loop. The query is deferred and reads the set when it is
                // enumerated.
                IEnumerable<string> distinctNumberLetters = grids.Where(g => g.ModelFileName == modelFileName && !g.IsRegular)
                                                                 .Select(g => g.NumberLetterFound)
                                                                 .Distinct();
                var workspaceGrid = new WorkspaceGrid(view, referenceFile, attributes, guid, presentationStyle, 
                                                      modelFileName, distinctNumberLetters, transform);
                grids.Add(workspaceGrid);
                currentGrids.Add(workspaceGrid);
            }

            // Raised even when the file has no grid axes, in which case the list is empty.
            RaiseChanged(currentGrids, null, null);
        }

        public void Update(ReferenceFile referenceFile, AffineTransform3 transform)
        {
            // Grids are matched by reference file; if none match, nothing is raised.
            List<WorkspaceGrid> gridList = grids.Where(g => g.ReferenceFile == referenceFile).ToList();

            if (gridList.Any())
            {
                foreach (WorkspaceGrid grid in gridList)
                {
                    if (grid.IsVisible)
                    {
                        // A visible grid is detached and reattached so the view is rebuilt with
                        // the new transform; a hidden grid only stores the transform for a later
                        // attach.
                        grid.DetachFromView(view);
                        grid.Transform = transform;
                        grid.AttachToView(view);
                    }
                    else
                    {
                        grid.Transform = transform;
                    }
                }

                RaiseChanged(null, gridList, null);
            }
        }

        /// <summary>
        /// Returns true only for a WorkspaceGrid held in this set, though the state is written even
        /// for one that is not in the set. Any other IGrid, or null, yields Hidden and false.
        /// </summary>
        public override bool GetState(IGrid item, out VisualState state)
        {
            var workspaceGrid = item as WorkspaceGrid;
            if (workspaceGrid != null)
            {
                state = workspaceGrid.State;
                return grids.Contains(workspaceGrid);
            }

            state = VisualState.Hidden;
            return false;
        }

        /// <summary>
        /// Filters on each grid's current State; the result is lazy and reflects the set when it is
        /// enumerated.
        /// </summary>
        public override IEnumerable<IGrid> WhereState(Func<VisualState, bool> predicate)
        {
            return grids.Where(grid => predicate(grid.State));
        }

        public override IEnumerator<IGrid> GetEnumerator()
        {
            return grids.GetEnumerator();
        }

        protected override void ModifyState(VisualState state, IEnumerable<IGrid> items)
        {
            // Items that are not WorkspaceGrid are ignored; a null sequence, or one with no
            // WorkspaceGrid, is a no-op.
            if (items == null || !items.OfType<WorkspaceGrid>().Any())
            {
                return;
            }

            foreach (WorkspaceGrid grid in items.OfType<WorkspaceGrid>())
            {
                grid.SetState(state);

                // GridPlane acts as the attached flag. A grid attaches when it becomes visible
                // while unattached and detaches when it is hidden while attached, so repeating the
                // same state does no view work.
                if (grid.IsVisible && grid.GridPlane == null)
                {
                    grid.AttachToView(view);
                }
                else if (!grid.IsVisible && grid.GridPlane != null)
                {
                    grid.DetachFromView(view);
                }

                // Called after attachment to the view has been settled for the new state.
                grid.ModifyState(state);
            }
        }

        public void Clear()
        {
            if (grids.Count > 0)
            {
                // The snapshot is taken before clearing so the removed grids can be reported; only
                // attached grids, those with a GridPlane, are detached.
                List<WorkspaceGrid> gridList = grids.ToList();
                grids.Where(grid => grid.GridPlane != null).ForEach(g => g.DetachFromView(view));
                grids.Clear();
                RaiseChanged(null, null, gridList);
            }
        }

        public void Remove(IGrid grid)
        {
            var workspaceGrid = grid as WorkspaceGrid;

            // Detaches and notifies only when the grid was actually in the set.
            if (workspaceGrid != null && grids.Remove(workspaceGrid))
            {
                workspaceGrid.DetachFromView(view);
                RaiseChanged(null, null, new[] { workspaceGrid });
            }
        }

        public void SetAvailable(ReferenceFile referenceFile, bool isAvailable)
        {
            // Unlike Update, this raises a change even when no grid matches, passing an empty
            // list.
            List<WorkspaceGrid> gridList = grids.Where(g => g.ReferenceFile == referenceFile).ToList();
            gridList.ForEach(g => g.IsAvailable = isAvailable);
            RaiseChanged(null, gridList, null);
        }

        public bool Contains(IGrid grid)
        {
            var workspaceGrid = grid as WorkspaceGrid;
            // An item that is not a WorkspaceGrid is never contained.
            return workspaceGrid != null && grids.Contains(grid as WorkspaceGrid);
        }

        public IEnumerable<IGrid> GetAssociatedGrids(ReferenceFile referenceFile)
        {
            return grids.Where(grid => grid.ReferenceFile == referenceFile);
        }

        public int Count
        {
            get { return grids.Count; }
        }
    }
}
