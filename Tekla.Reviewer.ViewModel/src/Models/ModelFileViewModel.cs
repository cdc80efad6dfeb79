namespace Tekla.Reviewer.ViewModel.Models
{
  using System;

  using Tekla.Reviewer.Primitives;
  using Tekla.Common.Geometry;

  /// <summary>
  /// ViewModel for model file
  /// </summary>
  public class ModelFileViewModel : ReferencePrimitiveViewModel
  {
    /// <summary>
    /// Typed reference to the same object the base classes hold, kept so model-file members can be
    /// read without a cast.
    /// </summary>
    private readonly ModelFile modelFile;

    public ModelFile ModelFile => modelFile;

    public ModelFileViewModel(ModelFile modelFile)
      : base(modelFile)
    {
      this.modelFile = modelFile;
    }

    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    public string ModelIdentifier
    {
      get
      {
        return modelFile.ModelIdentifier;
      }

      set
      {
        modelFile.ModelIdentifier = value;
      }
    }

    /// <summary>
    /// Gets and sets the position.
    /// </summary>
    public Vector3 Position
    {
      // Position and the three axes pass straight through to the model file; any change
      // notification for them comes only from the model file's own PropertyChanged.
      get
      {
        return modelFile.Position;
      }

      set
      {
        modelFile.Position = value;
      }
    }

    /// <summary>
    /// Gets and sets the x orientation vector.
    /// </summary>
    public Vector3 AxisX
    {
      get
      {
        return modelFile.AxisX;
      }

      set
      {
        modelFile.AxisX = value;
      }
    }

    /// <summary>
    /// Gets and sets the y orientation vector.
    /// </summary>
    public Vector3 AxisY
    {
      get
      {
        return modelFile.AxisY;
      }

      set
      {
        modelFile.AxisY = value;
      }
    }

    /// <summary>
    /// Gets and sets the z orientation vector.
    /// </summary>
    public Vector3 AxisZ
    {
      get
      {
        return modelFile.AxisZ;
      }

      set
      {
        modelFile.AxisZ = value;
      }
    }

    /// <summary>
    /// Gets the model out unit to meter scale (analysis files are always in feet).
    /// </summary>
    public double Scale
    {
      // Read-only here; the scale is owned by the model file.
      get
      {
        return modelFile.Scale;
      }
    }

    /// <summary>
    /// Gets and sets the model part identifiers.
    /// By default, tekla model objects have multiple part identifiers. For example
    /// reinforcing bars are identifier both with their assembly GUID and with their
    /// reinforcing bar GUID, and a quantizer reference assembly may have any number of
    /// identifiers.
    /// </summary>
    public string[] Parts
    {
      // The array is handed through as is; this view model keeps no array of its own.
      get
      {
        return this.modelFile.Parts;
      }

      set
      {
        this.modelFile.Parts = value;
      }
    }

    /// <summary>
    /// Gets and sets the model part fingerprints.
    /// </summary>
    public string[] Fingerprints
    {
      get
      {
        return this.modelFile.Fingerprints;
      }

      set
      {
        this.modelFile.Fingerprints = value;
      }
    }

    /// <summary>
    /// Gets latest update time of model file in project folder
    /// </summary>
    public DateTime OriginalModified => modelFile.OriginalModified;

    /// <summary>
    /// Gets the exported assembly.
    /// </summary>
    public string AuthoredWith 
    {
      get
      {
        return modelFile.AuthoredWith;
      }

      set
      {
        modelFile.AuthoredWith = value;
      }
    }
  }
}
