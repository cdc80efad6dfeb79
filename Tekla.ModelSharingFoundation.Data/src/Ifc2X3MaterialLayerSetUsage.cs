/*
 * Describes how a named set of material layers is applied: its direction, its sense, its offset
 * from the reference line and the ordered layers. Equality and hashing cover every member, with
 * the layers compared in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.ModelSharingFoundation.Data
{
    public class Ifc2X3MaterialLayerSetUsage : IEquatable<Ifc2X3MaterialLayerSetUsage>
    {
        public Ifc2X3MaterialLayerSetUsage(string layerSetName, Ifc2X3MaterialDirection direction, Ifc2X3MaterialSense sense, LengthMeasure offsetFromReferenceLine, IEnumerable<Ifc2X3MaterialLayer> materialLayers)
        {
            LayerSetName = layerSetName;
            Direction = direction;
            Sense = sense;
            OffsetFromReferenceLine = offsetFromReferenceLine;
            // The sequence is kept as passed, not copied, so Equals and GetHashCode enumerate it
            // again on each call and see any later change to it.
            MaterialLayers = materialLayers;
        }

        public string LayerSetName { get; private set; }

        public Ifc2X3MaterialDirection Direction { get; private set; }

        public Ifc2X3MaterialSense Sense { get; private set; }

        public LengthMeasure OffsetFromReferenceLine { get; private set; }

        public IEnumerable<Ifc2X3MaterialLayer> MaterialLayers { get; private set; }


        public bool Equals(Ifc2X3MaterialLayerSetUsage other)
        {
            if (LayerSetName.Equals(other.LayerSetName) && Direction.Equals(other.Direction) && 
                Sense.Equals(other.Sense) && OffsetFromReferenceLine.Equals(other.OffsetFromReferenceLine))
                return MaterialLayers.SequenceEqual(other.MaterialLayers);
            return false;
        }

        public override int GetHashCode()
        {
            // Layer hashes are folded in order as h*31+hash, wrapping on overflow, which matches
            // the order-sensitive SequenceEqual. Layers hashing 2 then 3 give (0*31+2)*31+3 = 65,
            // while 3 then 2 give 95.
            return LayerSetName.GetHashCode() ^ Direction.GetHashCode() ^ Sense.GetHashCode() ^ 
                OffsetFromReferenceLine.GetHashCode() ^ MaterialLayers.Aggregate(0, (h, l) => unchecked(h * 31 + l.GetHashCode()));
        }

        public override bool Equals(object obj)
        {
            return obj is Ifc2X3MaterialLayerSetUsage && Equals((Ifc2X3MaterialLayerSetUsage)obj);
        }
    }
}
