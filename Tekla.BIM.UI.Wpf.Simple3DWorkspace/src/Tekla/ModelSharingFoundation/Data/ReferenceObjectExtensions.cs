/*
 * Builds a text identifier for a reference object, chosen by the kind of its GUID: the Cadmatic
 * id, the IFC string, or a Base64 encoding of float bytes. Spatial hashes and bounding boxes both
 * take that Base64 path: their doubles are narrowed to float, copied as raw bytes and encoded. A
 * null object gives an empty string, and the overload that takes a prefix places the prefix in
 * front of it.
 */
using System;

namespace Tekla.ModelSharingFoundation.Data
{
    public static class ReferenceObjectExtensions
    {
        public static string GetIdentifier( this ReferenceObject referenceObject )
        {
            // Any GuidType not listed, including values added later to the enum, falls back to the
            // bounding box.
            return referenceObject != null
                       ? referenceObject.ReferenceObjectGuid.GuidType switch
                       {
                           ReferenceObjectGuidType.CadmaticId => $"{referenceObject.ReferenceObjectGuid.CadmaticId}",
                           ReferenceObjectGuidType.IfcGuid => $"{referenceObject.ReferenceObjectGuid.AsIfcString()}",
                           ReferenceObjectGuidType.SpatialHash => FormatSpatialHash( referenceObject.ReferenceObjectGuid.SpatialHash ),
                           _ => FormatBoundingBox( referenceObject.BoundingBox )
                       }
                       : string.Empty;
        }

        public static string GetIdentifier( this ReferenceObject referenceObject, string identifierPrefix )
        {
            // The prefix is joined with no separator; a null object with prefix "P-" returns just
            // "P-".
            return string.IsNullOrEmpty( identifierPrefix ) ? GetIdentifier( referenceObject ) : $"{identifierPrefix}{GetIdentifier( referenceObject )}";
        }

        private static string FormatSpatialHash( ReferenceObjectSpatialHash spatialHash )
        {
            // Narrowing to float loses precision, so close hash values can encode alike; nine
            // floats make 36 bytes and a 48-character string.
            var spatialHashArray = new[]
            {
                ( float )spatialHash.V0,
                ( float )spatialHash.V1,
                ( float )spatialHash.V2,
                ( float )spatialHash.V3,
                ( float )spatialHash.V4,
                ( float )spatialHash.V5,
                ( float )spatialHash.V6,
                ( float )spatialHash.V7,
                ( float )spatialHash.V8
            };

            return ConvertToBase64String( spatialHashArray );
        }

        private static string FormatBoundingBox( Common.Geometry.AxisAlignedBox3 boundingBox )
        {
            // Order is all minimums, then all maximums; six floats make 24 bytes and a
            // 32-character string.
            var boundingBoxArray = new[]
            {
                ( float )boundingBox.MinX,
                ( float )boundingBox.MinY,
                ( float )boundingBox.MinZ,
                ( float )boundingBox.MaxX,
                ( float )boundingBox.MaxY,
                ( float )boundingBox.MaxZ
            };

            return ConvertToBase64String( boundingBoxArray );
        }

        private static string ConvertToBase64String( params float[] data )
        {
            var bytes = new byte[ data.Length * 4 ];
            // BlockCopy copies the floats in the machine's byte order, so the string depends on
            // the platform's endianness.
            Buffer.BlockCopy( data, 0, bytes, 0, bytes.Length );

            return Convert.ToBase64String( bytes, 0, bytes.Length );
        }
    }
}
