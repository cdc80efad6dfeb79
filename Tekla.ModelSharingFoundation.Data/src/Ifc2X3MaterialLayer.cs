/*
 * Describes one layer of a layered material: an optional thickness, a ventilation setting and the
 * Ifc2X3Material it is made of. Layers compare by value on all three.
 */
using System;
using System.Text;

namespace Tekla.ModelSharingFoundation.Data
{
    public class Ifc2X3MaterialLayer : IEquatable<Ifc2X3MaterialLayer>
    {
        public Ifc2X3MaterialLayer(LengthMeasure? layerThickness, Ifc2X3MaterialVentilation ventilation, Ifc2X3Material material)
        {
            LayerThickness = layerThickness;
            Ventilated = ventilation;
            Material = material;
        }

        public LengthMeasure? LayerThickness { get; private set; }
        public Ifc2X3MaterialVentilation Ventilated { get; private set; }
        public Ifc2X3Material Material { get; private set; }

        /// <summary>
        /// A missing thickness equals only another missing thickness, because Nullable equality
        /// treats two empty values as equal.
        /// </summary>
        public bool Equals(Ifc2X3MaterialLayer other)
        {
            if (LayerThickness.Equals(other.LayerThickness) && Ventilated.Equals(other.Ventilated))
                return Material.Equals(other.Material);
            return false;
        }

        public override int GetHashCode()
        {
            // An empty LayerThickness hashes as 0 through Nullable.GetHashCode.
            return LayerThickness.GetHashCode() ^ Ventilated.GetHashCode() ^ Material.GetHashCode(); ;
        }

        public override bool Equals(object obj)
        {
            return obj is Ifc2X3MaterialLayer && Equals((Ifc2X3MaterialLayer)obj);
        }

        /// <summary>
        /// With material "Steel" and thickness 5 this gives "Steel LayerThickness 5 mm", followed
        /// by a space and the ventilation value. Without a thickness, that middle part is left out.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(Material);
            if (LayerThickness.HasValue)
            {
                sb.AppendFormat(" LayerThickness {0}", LayerThickness.Value);
            }
            sb.AppendFormat(" {0}", Ventilated);

            return sb.ToString();
        }
    }
}
