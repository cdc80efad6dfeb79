/*
 * Singleton placeholder markup that carries no content. Both GetMarkupEntity overloads return
 * null, Type is null, and BoundingBox is a new default-constructed box on each read. Equality is
 * by reference, which fits a type whose only object is Instance. The constant hash code of 0 is
 * consistent with that. DataObject is the only mutable state, so a value set on the shared
 * Instance is seen by every user of it.
 */
using System;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    // marked internal because the only available instance is Instance
    internal sealed class DefaultWorkspaceMarkup : IMarkup
    {
        public static readonly DefaultWorkspaceMarkup Instance = new DefaultWorkspaceMarkup();

        #region Ctor's

        private DefaultWorkspaceMarkup() {}

        #endregion

        #region IMarkup Members

        public MarkupEntity GetMarkupEntity(VisualState state)
        {
            return null;
        }

        public MarkupEntity GetMarkupEntity() { return null; }

        public AxisAlignedBox3 BoundingBox
        {
            get { return new AxisAlignedBox3(); }
        }

        public override bool Equals(object other)
        {
            // only single instance is available for this type.
            return ReferenceEquals(this, other);
        }

        public bool Equals(IMarkup other)
        {
            // only single instance is available for this type.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public object DataObject { get; set; }

        public MarkupEntityType Type
        {
            get { return null; }
        }

        #endregion
    }
}
