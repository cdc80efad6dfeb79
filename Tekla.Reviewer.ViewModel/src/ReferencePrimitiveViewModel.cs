/*
 * Extends the named-primitive view model with Location, OriginalLocation and Extension, each read
 * from and written to the wrapped ReferencePrimitive.
 */
namespace Tekla.Reviewer.ViewModel
{
  using Primitives;

  public abstract class ReferencePrimitiveViewModel : NamedPrimitiveViewModel
  {
    private ReferencePrimitive referencePrimitive;

    protected ReferencePrimitiveViewModel(ReferencePrimitive referencePrimitive)
      : base(referencePrimitive)
    {
      // The base constructor has already rejected null, so this field is never null, and it keeps
      // the typed reference that the base stores only as NamedPrimitive.
      this.referencePrimitive = referencePrimitive;
    }

    public ReferencePrimitive ReferencePrimitive => referencePrimitive;

    public string Location
    {
      get
      {
        return referencePrimitive.Location;
      }

      set
      {
        referencePrimitive.Location = value;
      }
    }

    public string OriginalLocation
    {
      get
      {
        return referencePrimitive.OriginalLocation;
      }

      set
      {
        referencePrimitive.OriginalLocation = value;
      }
    }

    public string Extension
    {
      get
      {
        return referencePrimitive.Extension;
      }

      set
      {
        referencePrimitive.Extension = value;
      }
    }
  }
}
