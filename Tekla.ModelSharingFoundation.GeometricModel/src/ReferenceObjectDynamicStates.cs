using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
  /// <summary>
  /// Holds dynamic states for reference objects
  /// </summary>
  public class ReferenceObjectDynamicStates
  {
    /// <summary>
    /// Only objects with a non-default state are stored, so an absent key means Default and the map
    /// stays as small as the set of shown changes.
    /// </summary>
    readonly Dictionary<ReferenceObject, ReferenceObjectState> referenceObjectStates = new Dictionary<ReferenceObject, ReferenceObjectState>();

    readonly IWriteableTransactionLog transactionLog;

    internal ReferenceObjectDynamicStates(IWriteableTransactionLog transactionLog)
    {
      this.transactionLog = transactionLog;
    }

    /// <summary>
    /// Enumerates all reference objects with non default states
    /// </summary>
    internal IEnumerable<ReferenceObject> NonDefaultReferenceObjectStates
    {
      get { return referenceObjectStates.Keys; }
    }

    /// <summary>
    /// Set reference object dynamic state
    /// </summary>
    /// <param name="referenceObjects">Reference objects to set</param>
    /// <param name="referenceObjectState">State for reference object</param>
    public void SetReferenceObjectStates(IEnumerable<ReferenceObject> referenceObjects, ReferenceObjectState referenceObjectState)
    {
      // Changes are collected first so that one record covers the whole call, and undo restores
      // them together.
      List<ReferenceObject> changedReferenceObjects = new List<ReferenceObject>();
      foreach (var referenceObject in referenceObjects)
      {
        // A null entry throws partway through, after earlier entries in the same call may already
        // have changed the map, and before any record is written for them.
        if (referenceObject == null) { throw new ArgumentNullException("referenceObjects"); }

        // Default is stored as absence, so setting it removes the entry instead of writing a
        // value.
        if (referenceObjectState == ReferenceObjectState.Default)
        {
          // Removing the state if it exists. Custom state maintenance is not needed if there is no custom state.
          if (referenceObjectStates.ContainsKey(referenceObject))
          {
            referenceObjectStates.Remove(referenceObject);
            changedReferenceObjects.Add(referenceObject);
          }
        }
        else
        {
          // Only update state if the state is actually changed
          ReferenceObjectState state;
          // An entry whose stored state already equals the new one is skipped, so repeated calls
          // add nothing to the log.
          if (!referenceObjectStates.TryGetValue(referenceObject, out state) || state != referenceObjectState)
          {
            referenceObjectStates[referenceObject] = referenceObjectState;
            changedReferenceObjects.Add(referenceObject);
          }
        }
      }

      // An empty input or a call that changes nothing writes no record, which keeps undo from
      // stepping through no-op entries.
      if (changedReferenceObjects.Count != 0)
      {
        var record = new ReferenceObjectDynamicStateChange(changedReferenceObjects, referenceObjectState);
        transactionLog.AddRecord(record);
      }
    }

    /// <summary>
    /// Gets reference object state
    /// </summary>
    /// <param name="referenceObject">Reference object to query state for</param>
    /// <returns>State of the reference object</returns>
    public ReferenceObjectState GetReferenceObjectState(ReferenceObject referenceObject)
    {
      if (referenceObject == null)
      {
        throw new ArgumentNullException("referenceObject");
      }

      // TryGetValue writes default(T) on a miss, so this initial value is not what makes a missing
      // key read as Default; that relies on Default being the enum's zero value.
      ReferenceObjectState state = ReferenceObjectState.Default;
      referenceObjectStates.TryGetValue(referenceObject, out state);
      return state;
    }

    /// <summary>
    /// Gets reference objects that have the specified state
    /// </summary>
    /// <param name="state">State to filter with</param>
    /// <returns>All reference objects with the specified state</returns>
    public IEnumerable<ReferenceObject> GetReferenceObjects(ReferenceObjectState state)
    {
      // The query is lazy and reads the live dictionary, so enumerating it while the states are
      // being set can throw.
      return from kvp in referenceObjectStates
             where kvp.Value.Equals(state)
             select kvp.Key;
    }
  }
}
