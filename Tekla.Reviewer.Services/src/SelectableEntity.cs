/*
 * Wraps a reference object from a model file as a selectable entity with an identifier and a
 * bounding box in global coordinates. The constructor rejects null inputs, builds the identifier
 * from the model file identifier plus '/', and computes the bounding box once. Later the box
 * changes only through UpdatePositionBoundingBox, which goes through the BoundingBox setter so
 * that PropertyChanged fires only when the box actually differs. The document, note and issue
 * counters are set from outside and notify the same way, only on a real change.
 */
namespace Tekla.Reviewer.Services
{
  using System;
  using System.ComponentModel;
  using System.Diagnostics;

  using Tekla;
  using Tekla.Common.Geometry;
  using Tekla.ModelSharingFoundation.Data;
  using Tekla.Reviewer;
  using Tekla.Reviewer.Primitives;

  /// <summary>
  /// This class is instantiated from IdentifiedReferenceObject found from checkers.
  /// </summary>
  [DebuggerDisplay("RefObjId = {ReferenceObjectId}, Id = {Identifier}")]
  public class SelectableEntity : SelectableItem, ISelectableEntity, INotifyPropertyChanged
  {
    /// <summary>
    /// Held for the entity's lifetime; the identifier, ReferenceObjectId and every bounding box
    /// calculation come from this one object.
    /// </summary>
    private readonly ReferenceObject _referenceObject;

    private readonly IModelInfo _modelInfo;

    private readonly string _identifier;

    private AxisAlignedBox3 _boundingBox;

    private int _documentCounter;

    private int _noteCounter;

    private int _issueCounter;

    public SelectableEntity(ReferenceObject referenceObject, IModelInfo modelInfo)
    {
      if (referenceObject == null)
      {
        throw new ArgumentNullException("referenceObject");
      }

      if (modelInfo == null)
      {
        throw new ArgumentNullException("modelInfo");
      }

      this._referenceObject = referenceObject;
      this._modelInfo = modelInfo;
      // The model file identifier and '/' are passed as a prefix, so the same reference object in
      // two model files gets distinct identifiers.
      this._identifier = referenceObject.GetIdentifier(modelInfo.ModelFile.Identifier + '/');
      this._boundingBox = CalculateBoundingBox(referenceObject, modelInfo.ModelFile);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public override string Identifier
    {
      get
      {
        return this._identifier;
      }
    }

    public ReferenceObjectId ReferenceObjectId
    {
      get
      {
        return this._referenceObject.ReferenceObjectId;
      }
    }

    /// <summary>
    /// This provides the geometry of the item as it appeared in reference model in TS.
    /// </summary>
    public ReferenceObject ReferenceObject
    {
      get
      {
        return this._referenceObject;
      }
    }

    /// <summary>
    /// Gets a bounding box in a global coordinate system
    /// </summary>
    public override AxisAlignedBox3 BoundingBox
    {
      get
      {
        return this._boundingBox;
      }

      protected set
      {
        // Comparing before assigning keeps UpdatePositionBoundingBox from raising BoundingBox
        // notifications when a recalculation gives the same box.
        if (value.Equals(this._boundingBox) == false)
        {
          this._boundingBox = value;
          this.RaisePropertyChanged("BoundingBox");
        }
      }
    }

    public int DocumentCounter
    {
      get
      {
        return this._documentCounter;
      }

      set
      {
        // All three counters follow this pattern: setting the current value again raises no event.
        if (value != this._documentCounter)
        {
          this._documentCounter = value;
          this.RaisePropertyChanged("DocumentCounter");
        }
      }
    }

    public int NoteCounter
    {
      get
      {
        return this._noteCounter;
      }

      set
      {
        if (value != this._noteCounter)
        {
          this._noteCounter = value;
          this.RaisePropertyChanged("NoteCounter");
        }
      }
    }

    public int IssueCounter
    {
      get
      {
        return this._issueCounter;
      }

      set
      {
        if (value != this._issueCounter)
        {
          this._issueCounter = value;
          this.RaisePropertyChanged("IssueCounter");
        }
      }
    }

    public IModelInfo ModelInfo
    {
      get
      {
        return this._modelInfo;
      }
    }

    /// <summary>
    /// Convenience function to get the attribute by name from with the geometry.
    /// </summary>
    /// <param name="models">Interface to the models.</param>
    /// <param name="attributeName">Name to search for.</param>
    /// <returns>Attribute value or empty string.</returns>
    public string GetAttribute(IModels models, string attributeName)
    {
      if (models == null)
      {
        throw new ArgumentNullException("models");
      }

      // Attributes are fetched from the supplied models for this ReferenceObject on every call,
      // then looked up by name; nothing is cached here.
      return models.GetAttributes(this.ReferenceObject).GetValueOrDefault(attributeName);
    }

    internal void UpdatePositionBoundingBox()
    {
      // Recomputes from the model file's current axes and position rather than from the stored
      // box, so repeated calls never stack offsets.
      this.BoundingBox = CalculateBoundingBox(this.ReferenceObject, this.ModelInfo.ModelFile);
    }

    protected void RaisePropertyChanged(string propertyName)
    {
      // A null or empty name is rejected before any listener is reached.
      Require.ArgumentNotNullOrEmpty(propertyName, "propertyName");
      this.PropertyChanged.Raise(this, propertyName);
    }

    private static AxisAlignedBox3 CalculateBoundingBox(ReferenceObject referenceObject, ModelFile modelFile)
    {
      var bbBox = referenceObject.BoundingBox;
      // The model file axes form the matrix that maps local box coordinates into global
      // orientation.
      var matrix = new Matrix3(modelFile.AxisX, modelFile.AxisY, modelFile.AxisZ);
      // All eight corners are rotated before any field is overwritten, so the rotation uses
      // the untouched local values, and the new min and max enclose every rotated corner.
      var first = matrix * new Vector3(bbBox.MinX, bbBox.MinY, bbBox.MinZ);
      var minX = first.X;
      var minY = first.Y;
      var minZ = first.Z;
      var maxX = first.X;
      var maxY = first.Y;
      var maxZ = first.Z;
      for (var i = 1; i < 8; i++)
      {
        // The three low bits of i pick Min or Max per axis; for example i = 5 (binary 101) gives
        // MaxX, MinY, MaxZ, and i = 7 gives the all-max corner, while i = 0, the all-min corner,
        // is handled before the loop.
        var corner = matrix * new Vector3(
          (i & 1) == 0 ? bbBox.MinX : bbBox.MaxX,
          (i & 2) == 0 ? bbBox.MinY : bbBox.MaxY,
          (i & 4) == 0 ? bbBox.MinZ : bbBox.MaxZ);
        minX = Math.Min(minX, corner.X);
        minY = Math.Min(minY, corner.Y);
        minZ = Math.Min(minZ, corner.Z);
        maxX = Math.Max(maxX, corner.X);
        maxY = Math.Max(maxY, corner.Y);
        maxZ = Math.Max(maxZ, corner.Z);
      }

      // An axis whose own component is 1 keeps its local extent; for example AxisX = (1,0,0)
      // leaves MinX and MaxX unrotated, while any other AxisX takes the rotated minX and maxX.
      bbBox.MaxX = Math.Abs(modelFile.AxisX.X - 1) < double.Epsilon ? bbBox.MaxX : maxX;
      bbBox.MaxY = Math.Abs(modelFile.AxisY.Y - 1) < double.Epsilon ? bbBox.MaxY : maxY;
      bbBox.MaxZ = Math.Abs(modelFile.AxisZ.Z - 1) < double.Epsilon ? bbBox.MaxZ : maxZ;

      bbBox.MinX = Math.Abs(modelFile.AxisX.X - 1) < double.Epsilon ? bbBox.MinX : minX;
      bbBox.MinY = Math.Abs(modelFile.AxisY.Y - 1) < double.Epsilon ? bbBox.MinY : minY;
      bbBox.MinZ = Math.Abs(modelFile.AxisZ.Z - 1) < double.Epsilon ? bbBox.MinZ : minZ;

      // The position offset is added after rotation, so the box is rotated about the local origin
      // and then translated; for example a local MinX of 2 with Position.X of 10 becomes 12.
      bbBox.MaxX = bbBox.MaxX + modelFile.Position.X;
      bbBox.MaxY = bbBox.MaxY + modelFile.Position.Y;
      bbBox.MaxZ = bbBox.MaxZ + modelFile.Position.Z;

      bbBox.MinX = bbBox.MinX + modelFile.Position.X;
      bbBox.MinY = bbBox.MinY + modelFile.Position.Y;
      bbBox.MinZ = bbBox.MinZ + modelFile.Position.Z;

      return bbBox;
    }
  }
}
