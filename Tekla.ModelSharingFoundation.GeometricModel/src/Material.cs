/*
 * Immutable value describing how a surface is drawn: two colors, a shininess level and four
 * rendering switches. The constructor sets every part at once and the setters are private, so a
 * Material changes only by building a new one. Equality compares all seven parts, and the hash
 * folds the same seven parts together, so equal materials always hash alike and can serve as
 * dictionary keys.
 */
using System;
using System.Drawing;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    [Serializable]
    public struct Material : IEquatable<Material>
    {
        public Material(Color surfaceColor,
            Color edgelineColor,
            MaterialShininess materialShininess,
            bool fogEffectEnabled,
            bool dynamicClippingEnabled,
            bool lightingEnabled,
            bool edgelineForceDrawEnabled)
        {
            // Clearing the struct first assigns every backing field, which the compiler requires
            // before the auto-property setters below may be called in a struct constructor.
            this = default(Material);
            SurfaceColor = surfaceColor;
            EdgelineColor = edgelineColor;
            Shininess = materialShininess;
            FogEffectEnabled = fogEffectEnabled;
            DynamicClippingEnabled = dynamicClippingEnabled;
            LightingEnabled = lightingEnabled;
            EdgelineForceDrawEnabled = edgelineForceDrawEnabled;
        }

        #region Properties

        public bool EdgelineForceDrawEnabled { get; private set; }

        public bool LightingEnabled { get; private set; }

        public bool DynamicClippingEnabled { get; private set; }

        public bool FogEffectEnabled { get; private set; }

        public MaterialShininess Shininess { get; private set; }

        public Color EdgelineColor { get; private set; }

        public Color SurfaceColor { get; private set; }

        #endregion //Properties

        #region Operators

        public static bool operator ==(Material self, Material other)
        {
            return self.Equals(other);
        }

        public static bool operator !=(Material self, Material other)
        {
            return !self.Equals(other);
        }

        public override bool Equals(object obj)
        {
            // A null or a value of any other type fails the type test and gives false without
            // reaching the typed comparison.
            return obj is Material && Equals((Material)obj);
        }

        public override int GetHashCode()
        {
            // Each switch gets its own bit so that different switches change the hash differently;
            // for example fog and lighting on with the rest off contribute 1 ^ 4 = 5 before
            // combining with the colors and shininess.
            return SurfaceColor.GetHashCode()
                   ^ EdgelineColor.GetHashCode()
                   ^ (int)Shininess
                   ^ (FogEffectEnabled ? (1 << 0) : 0)
                   ^ (DynamicClippingEnabled ? (1 << 1) : 0)
                   ^ (LightingEnabled ? (1 << 2) : 0)
                   ^ (EdgelineForceDrawEnabled ? (1 << 3) : 0);
        }

        #endregion //Operators

        #region Interface<IEquatable<Material>>

        public bool Equals(Material other)
        {
            // Checks stop at the first differing part; the object overload and both operators
            // route here, so this method alone defines equality.
            if (SurfaceColor != other.SurfaceColor)
            {
                return false;
            }

            if (EdgelineColor != other.EdgelineColor)
            {
                return false;
            }

            if (Shininess != other.Shininess)
            {
                return false;
            }

            if (FogEffectEnabled != other.FogEffectEnabled)
            {
                return false;
            }

            if (DynamicClippingEnabled != other.DynamicClippingEnabled)
            {
                return false;
            }

            if (LightingEnabled != other.LightingEnabled)
            {
                return false;
            }

            if (EdgelineForceDrawEnabled != other.EdgelineForceDrawEnabled)
            {
                return false;
            }


            return true;
        }

        #endregion //Interface<IEquatable<Material>>
    }
}
