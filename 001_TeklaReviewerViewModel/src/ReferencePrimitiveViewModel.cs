namespace Tekla.Reviewer.ViewModel
{
  using Primitives;

  public abstract class ReferencePrimitiveViewModel : NamedPrimitiveViewModel
  {
    private ReferencePrimitive referencePrimitive;

    protected ReferencePrimitiveViewModel(ReferencePrimitive referencePrimitive)
      : base(referencePrimitive)
    {
      this.referencePrimitive = referencePrimitive;
    }

    public ReferencePrimitive ReferencePrimitive => referencePrimitive;

    /// <summary>
    /// Location, OriginalLocation and Extension all read and write the primitive's Name, so setting
    /// any one changes what the other two and Name return.
    /// </summary>
    public string Location
    {
      get
      {
        return referencePrimitive.Name;
      }

      set
      {
        referencePrimitive.Name = value;
      }
    }

    public string OriginalLocation
    {
      get
      {
        return referencePrimitive.Name;
      }

      set
      {
        referencePrimitive.Name = value;
      }
    }

    public string Extension
    {
      get
      {
        return referencePrimitive.Name;
      }

      set
      {
        referencePrimitive.Name = value;
      }
    }
  }
}
