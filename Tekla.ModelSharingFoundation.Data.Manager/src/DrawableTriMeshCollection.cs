/*
 * Gives the drawable triangle meshes of one loaded reference file as a sequence; each
 * GetEnumerator call creates a new DrawableTriMeshEnumerator, so separate enumerations get
 * separate enumerator objects.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
  internal sealed class DrawableTriMeshCollection : IEnumerable<Interop.DrawableTriMesh>
  {
    /// <summary>
    /// Shared with the owning ReferenceFile, not owned here.
    /// </summary>
    private readonly Interop.ReferenceFile referenceFile;
  
    internal DrawableTriMeshCollection(Interop.ReferenceFile referenceFile)
    {
      this.referenceFile = referenceFile;
    }
      
    public IEnumerator<Interop.DrawableTriMesh> GetEnumerator()
    {
      return new DrawableTriMeshEnumerator(referenceFile);
    }
      
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
