// Stands in for the IFC class table and GUID decoding of the native model import engine.
using System;
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.IfcImport
{
    public static class IfcClassMap
    {
        // Classes that the type list does not hold by name, to their nearest listed supertype.
        private static readonly Dictionary<string, ReferenceObjectTypeIfc> Supertypes = new Dictionary<string, ReferenceObjectTypeIfc>
        {
            { "CHIMNEY", ReferenceObjectTypeIfc.BuildingElement }, { "SHADINGDEVICE", ReferenceObjectTypeIfc.BuildingElement },
            { "SYSTEMFURNITUREELEMENT", ReferenceObjectTypeIfc.FurnishingElement }, { "DUCTSEGMENT", ReferenceObjectTypeIfc.FlowSegment },
            { "CABLESEGMENT", ReferenceObjectTypeIfc.FlowSegment }, { "CABLECARRIERSEGMENT", ReferenceObjectTypeIfc.FlowSegment },
            { "DUCTFITTING", ReferenceObjectTypeIfc.FlowFitting },
            { "CABLECARRIERFITTING", ReferenceObjectTypeIfc.FlowFitting }, { "VALVE", ReferenceObjectTypeIfc.FlowController },
            { "DAMPER", ReferenceObjectTypeIfc.FlowController }, { "PUMP", ReferenceObjectTypeIfc.FlowMovingDevice },
            { "FAN", ReferenceObjectTypeIfc.FlowMovingDevice }, { "TANK", ReferenceObjectTypeIfc.FlowStorageDevice },
            { "SANITARYTERMINAL", ReferenceObjectTypeIfc.FlowTerminal }, { "LIGHTFIXTURE", ReferenceObjectTypeIfc.FlowTerminal },
            { "AIRTERMINAL", ReferenceObjectTypeIfc.FlowTerminal }, { "BOILER", ReferenceObjectTypeIfc.EnergyConversionDevice },
            { "SENSOR", ReferenceObjectTypeIfc.DistributionControlElement }, { "ACTUATOR", ReferenceObjectTypeIfc.DistributionControlElement },
            { "VOIDINGFEATURE", ReferenceObjectTypeIfc.FeatureElementSubtraction }, { "SURFACEFEATURE", ReferenceObjectTypeIfc.FeatureElement },
            { "GEOGRAPHICELEMENT", ReferenceObjectTypeIfc.Element }, { "CIVILELEMENT", ReferenceObjectTypeIfc.Element },
        };

        /// <summary>The reference object type of an IFC class name (any case, with or without the IFC prefix).</summary>
        public static ReferenceObjectTypeIfc ToReferenceObjectType(string ifcClass)
        {
            ReferenceObjectTypeIfc type;
            return TryMap(ifcClass, out type) ? type : ReferenceObjectTypeIfc.Product;
        }

        /// <summary>True when the class or its StandardCase/ElementedCase base is known; false gives the fallback Product.</summary>
        public static bool TryMap(string ifcClass, out ReferenceObjectTypeIfc type)
        {
            var name = (ifcClass ?? "").ToUpperInvariant();
            if (name.StartsWith("IFC")) name = name.Substring(3);
            foreach (var suffix in new[] { "", "STANDARDCASE", "ELEMENTEDCASE" })
            {
                if (!name.EndsWith(suffix)) continue;
                var n = name.Substring(0, name.Length - suffix.Length);
                if (n.Length > 0 && char.IsLetter(n[0]) && n != "INVALID" && Enum.TryParse(n, true, out type)) return true;
                if (Supertypes.TryGetValue(n, out type)) return true;
            }
            type = ReferenceObjectTypeIfc.Invalid;
            return false;
        }
    }

    public static class IfcGuid
    {
        private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        /// <summary>The 128-bit number of a 22-character IFC GlobalId; Guid.Empty when it is not one.</summary>
        public static Guid ToGuid(string ifcGuid)
        {
            if (ifcGuid == null || ifcGuid.Length != 22) return Guid.Empty;
            var b = new byte[16];
            for (int i = 0; i < 22; i++)
            {
                int v = Digits.IndexOf(ifcGuid[i]);
                if (v < 0 || (i == 0 && v > 3)) return Guid.Empty;
                // Shift the 128-bit big-endian number left by the digit's bits and add it.
                int bits = i == 0 ? 2 : 6;
                for (int k = 0; k < 16; k++)
                {
                    int carry = k < 15 ? b[k + 1] >> (8 - bits) : 0;
                    b[k] = (byte)((b[k] << bits) | carry);
                }
                b[15] |= (byte)v;
            }
            return new Guid((uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]), (ushort)(b[4] << 8 | b[5]), (ushort)(b[6] << 8 | b[7]),
                b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15]);
        }
    }
}
