namespace Tekla.Reviewer.ViewModel
{
  using System;
  using Tekla.BIM.Toolkit;
  using Primitives;

  /// <summary>
  /// Base for view models that wrap one primitive. Setters write straight to the primitive and
  /// raise nothing themselves, so bindings refresh only through the event forwarded in the
  /// constructor.
  /// </summary>
  public abstract class NamedPrimitiveViewModel : BindingSource, IEquatable<NamedPrimitiveViewModel>
  {
    private readonly NamedPrimitive namedPrimitive;

    protected NamedPrimitiveViewModel(NamedPrimitive namedPrimitive)
    {
      Require.ArgumentNotNull(namedPrimitive, nameof(namedPrimitive));
      this.namedPrimitive = namedPrimitive;
      // The primitive's property name is passed on unchanged, so a view-model property must have
      // the same name as the primitive property for its binding to refresh. The anonymous handler
      // cannot be detached, so the primitive keeps this view model reachable.
      this.namedPrimitive.PropertyChanged += (s, e) => this.RaisePropertyChanged(e.PropertyName);
    }

    /// <summary>
    /// Two view models are equal when their wrapped primitives are equal by the primitive's Equals;
    /// null is never equal.
    /// </summary>
    public bool Equals(NamedPrimitiveViewModel other)
    {
      if (other == null)
      {
        return false;
      }

      return namedPrimitive.Equals(other.namedPrimitive);
    }

    /// <summary>
    /// Gets the underlying primitive for this view model.
    /// </summary>
    public NamedPrimitive NamedPrimitive => namedPrimitive;

    /// <summary>
    /// Gets and sets the name.
    /// </summary>
    public string Name
    {
      get
      {
        return namedPrimitive.Name;
      }

      set
      {
        namedPrimitive.Name = value;
      }
    }

    /// <summary>
    /// Gets and sets the identifier.
    /// </summary>
    public string Identifier
    {
      get
      {
        return namedPrimitive.Identifier;
      }

      set
      {
        namedPrimitive.Identifier = value;
      }
    }

    /// <summary>
    /// Gets the short identifier.
    /// </summary>
    public string ShortIdentifier
    {
      get
      {
        return namedPrimitive.ShortIdentifier;
      }
    }

    /// <summary>
    /// Gets or sets the owner.
    /// </summary>
    public string Owner
    {
      get
      {
        return namedPrimitive.Owner;
      }

      set
      {
        namedPrimitive.Owner = value;
      }
    }

    /// <summary>
    /// Gets and sets the tags.
    /// </summary>
    public string Tags
    {
      get
      {
        return namedPrimitive.Tags;
      }

      set
      {
        namedPrimitive.Tags = value;
      }
    }

    /// <summary>
    /// Gets and sets the timestamp.
    /// </summary>
    public DateTime Timestamp
    {
      get
      {
        return namedPrimitive.Timestamp;
      }

      set
      {
        namedPrimitive.Timestamp = value;
      }
    }

    /// <summary>
    /// Gets and sets the status.
    /// </summary>
    public PrimitiveStatus Status
    {
      get
      {
        return namedPrimitive.Status;
      }

      set
      {
        namedPrimitive.Status = value;
      }
    }

    /// <summary>
    /// Gets or sets the Review File format version.
    /// </summary>
    public int SchemaVersion
    {
      get
      {
        return namedPrimitive.SchemaVersion;
      }

      set
      {
        namedPrimitive.SchemaVersion = value;
      }
    }
  }
}
