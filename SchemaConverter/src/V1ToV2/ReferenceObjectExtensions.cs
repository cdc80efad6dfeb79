/*
 * Builds a text identifier for a reference object, choosing the form by the object's GUID type.
 * Cadmatic and IFC GUIDs are written with their own string forms. Spatial hashes and bounding
 * boxes are packed as floats into bytes and Base64-encoded. An overload can put a prefix in front.
 */
using System;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer.SchemaConverter.V1ToV2
{
    public static class ReferenceObjectExtensions
    {
        public static string GetIdentifier(this ReferenceObject referenceObject)
        {
            // A null object gives an empty string, so the prefixed overload then returns only the
            // prefix.
            if (referenceObject != null)
            {
                switch (referenceObject.ReferenceObjectGuid.GuidType)
                {
                    case ReferenceObjectGuidType.Cadmatic:
                        return referenceObject.ReferenceObjectGuid.CadmaticId.ToString();
                    case ReferenceObjectGuidType.Ifc:
                        return referenceObject.ReferenceObjectGuid.AsIfcString();
                    case ReferenceObjectGuidType.SpatialHash:
                        return FormatSpatialHash(referenceObject.ReferenceObjectGuid.SpatialHash);
                    default:
                        // Any other GUID type falls back to the bounding box. Six floats make 24
                        // bytes, which encode to 32 Base64 characters.
                        return FormatBoundingBox(referenceObject.BoundingBox);
                }
            }

            return string.Empty;
        }

        public static string GetIdentifier(this ReferenceObject referenceObject, string identifierPrefix)
        {
            // A null or empty prefix gives the bare identifier.
            if (string.IsNullOrEmpty(identifierPrefix))
            {
                return GetIdentifier(referenceObject);
            }
            else
            {
                return identifierPrefix + GetIdentifier(referenceObject);
            }
        }

        private static string FormatSpatialHash(ReferenceObjectSpatialHash spatialHash)
        {
            // Nine values, each cast to float, make 36 bytes, which encode to 48 Base64
            // characters.
            return ConvertToBase64String(
                (float)spatialHash.V0,
                (float)spatialHash.V1,
                (float)spatialHash.V2,
                (float)spatialHash.V3,
                (float)spatialHash.V4,
                (float)spatialHash.V5,
                (float)spatialHash.V6,
                (float)spatialHash.V7,
                (float)spatialHash.V8);
        }

        private static string FormatBoundingBox(AxisAlignedBox3 boundingBox)
        {
            return ConvertToBase64String(
                (float)boundingBox.MinX,
                (float)boundingBox.MinY,
                (float)boundingBox.MinZ,
                (float)boundingBox.MaxX,
                (float)boundingBox.MaxY,
                (float)boundingBox.MaxZ);
        }

        private static string ConvertToBase64String(params float[] data)
        {
            // Buffer.BlockCopy copies the floats' raw bytes in the machine's byte order, four
            // bytes per value.
            byte[] byteArray = new byte[data.Length * sizeof(float)];
            Buffer.BlockCopy(data, 0, byteArray, 0, byteArray.Length);

            return Convert.ToBase64String(byteArray, 0, byteArray.Length);
        }
    }
}
