/*
 * Immutable value that bundles a surface material's surface and edge line colors, its shininess
 * and four rendering flags. Equality and hashing both use all seven properties, so equal materials
 * always get equal hashes and can serve as dictionary keys.
 */
using System;
using System.Drawing;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Surface material
    /// </summary>
    [Serializable]
    public struct Material : IEquatable<Material>
    {
        /// <summary>
        /// The chained this() call zero-initializes the struct, so the auto-property setters may
        /// run before every field is assigned.
        /// </summary>
        public Material(Color surfaceColor, Color edgelineColor, MaterialShininess materialShininess, bool fogEffectEnabled, bool dynamicClippingEnabled, bool lightingEnabled, bool edgelineForceDrawEnabled)
            : this()
        {
            SurfaceColor = surfaceColor;
            EdgelineColor = edgelineColor;
            Shininess = materialShininess;
            FogEffectEnabled = fogEffectEnabled;
            DynamicClippingEnabled = dynamicClippingEnabled;
            LightingEnabled = lightingEnabled;
            EdgelineForceDrawEnabled = edgelineForceDrawEnabled;
        }

        public bool EdgelineForceDrawEnabled { get; private set; }

        public bool LightingEnabled { get; private set; }

        public bool DynamicClippingEnabled { get; private set; }

        public bool FogEffectEnabled { get; private set; }

        public MaterialShininess Shininess { get; private set; }

        public Color EdgelineColor { get; private set; }

        public Color SurfaceColor { get; private set; }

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
            return obj is Material && Equals((Material)obj);
        }

        /// <summary>
        /// Each flag sets its own bit, 1, 2, 4 or 8, and is XORed with the color and shininess
        /// hashes. For example, if the surface and edge line colors are equal, their two hashes
        /// cancel to 0 and only shininess and the flags remain.
        /// </summary>
        public override int GetHashCode()
        {
            return SurfaceColor.GetHashCode() ^ EdgelineColor.GetHashCode()
                ^ (int)Shininess
                ^ (FogEffectEnabled ? 1 : 0)
                ^ (DynamicClippingEnabled ? 2 : 0)
                ^ (LightingEnabled ? 4 : 0)
                ^ (EdgelineForceDrawEnabled ? 8 : 0);
        }

        public bool Equals(Material other)
        {
            // Color equality compares the name and known-color state as well as ARGB, so a named
            // color and an identical FromArgb color make different materials.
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
    }
}
