/*
 * Keeps the set of dynamic clipping planes attached to a view and writes a transaction log record
 * for each attach, detach, state change and plane update. Attached planes are observed through
 * their change event, so an edit to a plane is logged as an Update and then the optional
 * processEvents callback runs. HitTest projects each attached plane's position into view space and
 * returns the plane nearest a given view point.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
  internal class DynamicClippingPlanes : IEnumerable<DynamicClippingPlane>
  {
    public delegate void Process();

    private readonly IWriteableTransactionLog transactionLog;
    /// <summary>
    /// A hash set keeps each plane at most once, and it defines membership for every method here.
    /// </summary>
    private readonly HashSet<DynamicClippingPlane> clippingPlanes = new HashSet<DynamicClippingPlane>();
    private readonly Process processEvents;

    internal DynamicClippingPlanes(IWriteableTransactionLog transactionLog, Process processEvents)
    {
      this.transactionLog = transactionLog;
      this.processEvents = processEvents;
    }

    public IEnumerator<DynamicClippingPlane> GetEnumerator()
    {
      return clippingPlanes.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Attaching the same plane twice throws before any state changes, so no duplicate event
    /// subscription or Attach record is made.
    /// </summary>
    public void AttachDynamicClippingPlane(DynamicClippingPlane clippingPlane)
    {
      if (clippingPlanes.Contains(clippingPlane))
      {
        throw new ArgumentException("ClippingPlane already attached.", "clippingPlane");
      }

      clippingPlanes.Add(clippingPlane);
      clippingPlane.DynamicClippingPlaneChanged += ItemChangedHandler;

      DynamicClippingPlaneChange clippingPlaneChange = new DynamicClippingPlaneChange(clippingPlane, DynamicClippingPlaneModifier.Attach);
      transactionLog.AddRecord(clippingPlaneChange);
    }

    /// <summary>
    /// A plane that is not attached is ignored, and no Detach record is written. The handler is
    /// unsubscribed so that later edits to the plane are no longer logged.
    /// </summary>
    public void DetachDynamicClippingPlane(Data.DynamicClippingPlane clippingPlane)
    {
      if (!clippingPlanes.Contains(clippingPlane))
      {
        return;
      }

      clippingPlane.DynamicClippingPlaneChanged -= ItemChangedHandler;
      clippingPlanes.Remove(clippingPlane);

      DynamicClippingPlaneChange clippingPlaneChange = new DynamicClippingPlaneChange(clippingPlane, DynamicClippingPlaneModifier.Detach);
      transactionLog.AddRecord(clippingPlaneChange);
    }

    /// <summary>
    /// The distance is measured in view space between the projected plane position and
    /// viewPosition. Because the comparison is strict, the first plane enumerated wins a tie. For
    /// planes 5 and 3 units away, the second is returned with distanceToHit 3. With no planes, the
    /// result is null and distanceToHit is 1.0E+100.
    /// </summary>
    public DynamicClippingPlane HitTest(Data.Interop.InteropCamera camera, Vector2 viewPosition, Vector2 viewSize, out double distanceToHit)
    {
      const double HitInitializationDistance = 1.0E+100;
      var distance = HitInitializationDistance;
      DynamicClippingPlane hitClippingPlane = null;

      foreach (var clippingPlane in clippingPlanes)
      {
        var position = camera.WorldToView(clippingPlane.Position, viewSize) - viewPosition;
        var hitDistance = position.Length;

        if (hitDistance < distance)
        {
          distance = hitDistance;
          hitClippingPlane = clippingPlane;
        }
      }

      distanceToHit = distance;
      return hitClippingPlane;
    }

    /// <summary>
    /// A state change for a plane that is not attached is silently dropped without a record.
    /// </summary>
    public void SetDynamicClippingPlaneState(DynamicClippingPlane dynamicClippingPlane, DynamicClippingPlaneState dynamicClippingPlaneState)
    {
      if (clippingPlanes.Contains(dynamicClippingPlane))
      {
        var dynamicClippingPlaneStateChange = new DynamicClippingPlaneStateChange(dynamicClippingPlane, dynamicClippingPlaneState);
        transactionLog.AddRecord(dynamicClippingPlaneStateChange);
      }
    }

    /// <summary>
    /// An Update is logged only when the event carries DynamicClippingPlaneChangedEventArgs for a
    /// plane still in the set. processEvents is called in every case, including when nothing was
    /// logged.
    /// </summary>
    private void ItemChangedHandler(object sender, EventArgs e)
    {
      var eventArgs = e as DynamicClippingPlaneChangedEventArgs;
      if (eventArgs != null)
      {
        var clippingPlane = eventArgs.DynamicClippingPlane;
        if (clippingPlanes.Contains(clippingPlane))
        {
          var clippingPlaneChange = new DynamicClippingPlaneChange(clippingPlane, DynamicClippingPlaneModifier.Update);
          transactionLog.AddRecord(clippingPlaneChange);
        }
      }

      if (processEvents != null)
      {
        processEvents();
      }
    }
  }
}
