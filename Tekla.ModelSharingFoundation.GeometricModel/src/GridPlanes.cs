/*
 * Tracks attached grid planes together with a per-line state map for each, and writes an Attach,
 * Detach or state-change record to the transaction log for every operation.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
  internal class GridPlanes
  {
    private readonly IWriteableTransactionLog transactionLog;
    private readonly Dictionary<GridPlane, Dictionary<GridLine, GridLineState>> gridPlanesWithStates = new Dictionary<GridPlane, Dictionary<GridLine, GridLineState>>();

    internal GridPlanes(IWriteableTransactionLog transactionLog)
    {
      this.transactionLog = transactionLog;
    }

    public void AttachGridPlane(GridPlane gridPlane)
    {
      // Dictionary.Add throws on a plane that is already attached, before any record is logged.
      gridPlanesWithStates.Add(gridPlane, new Dictionary<GridLine, GridLineState>());
      GridPlaneChange gridPlaneChange = new GridPlaneChange(gridPlane, GridPlaneModifier.Attach);
      transactionLog.AddRecord(gridPlaneChange);
    }

    public void DetachGridPlane(GridPlane gridPlane)
    {
      // Remove does nothing for an unknown plane, yet a Detach record is still added.
      gridPlanesWithStates.Remove(gridPlane);
      GridPlaneChange gridPlaneChange = new GridPlaneChange(gridPlane, GridPlaneModifier.Detach);
      transactionLog.AddRecord(gridPlaneChange);
    }

    public void SetGridPlaneStates(GridPlane gridPlane, IDictionary<GridLine, GridLineState> newGridLineStates)
    {
      // The indexer also adds a plane that was not attached. The states are copied into the stored
      // map, while the record receives the caller's dictionary itself.
      gridPlanesWithStates[gridPlane] = new Dictionary<GridLine, GridLineState>(newGridLineStates);
      GridPlaneStateChange gridPlaneStateChange = new GridPlaneStateChange(gridPlane, newGridLineStates);
      transactionLog.AddRecord(gridPlaneStateChange);
    }

    public IEnumerable<GridPlane> Items
    {
      get { return gridPlanesWithStates.Keys; }
    }

    /// <summary>
    /// This returns the live inner dictionaries, so changes made by a caller alter the stored
    /// states without any log record.
    /// </summary>
    public IDictionary<GridPlane, Dictionary<GridLine, GridLineState>> GridLineStates
    {
      get { return gridPlanesWithStates; }
    }
  }
}
