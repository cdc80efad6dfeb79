/*
 * Wraps one of three kinds of identity in a value type, with GuidType telling which constructor
 * filled it. Fields that the chosen constructor does not set keep their defaults. Equality and
 * hashing take in every field, so two values match only when their kind and all their stored parts
 * agree. AsIfcString turns the stored GUID into a compact 22-character form, while ToString prints
 * the GUID or the CADMATIC id, or else the name of the kind.
 */
using System;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Identity of a reference object in its source format: a GUID, a CADMATIC id or a spatial hash,
    /// as told by GuidType. default(ReferenceObjectGuid) is Invalid.
    /// </summary>
    public struct ReferenceObjectGuid : IEquatable<ReferenceObjectGuid>
    {
        private const string IfcChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
        private readonly Guid guid;

        public ReferenceObjectGuid(Guid guid) : this()
        {
            GuidType = ReferenceObjectGuidType.MicrosoftGuid;
            this.guid = guid;
        }

        public ReferenceObjectGuid(int cadmaticId) : this()
        {
            GuidType = ReferenceObjectGuidType.CadmaticId;
            CadmaticId = cadmaticId;
        }

        public ReferenceObjectGuid(ReferenceObjectSpatialHash spatialHash) : this()
        {
            GuidType = ReferenceObjectGuidType.SpatialHash;
            SpatialHash = spatialHash;
        }

        public ReferenceObjectGuidType GuidType { get; private set; }
        public int CadmaticId { get; private set; }
        public ReferenceObjectSpatialHash SpatialHash { get; private set; }

        /// <summary>
        /// The 22-character IFC form of the GUID: its 128 bits, led by 4 zero bits, six bits a character.
        /// </summary>
        public string AsIfcString()
        {
            // Prefixing one zero digit gives 33 hex digits, which split into 11 groups of three.
            // Each 12-bit group yields two characters, one from its upper 6 bits and one from its
            // lower 6 bits. For example, a group "FFF" is 4095, so 4095 >> 6 = 63 and 4095 & 63 =
            // 63, and each of these indexes IfcChars.
            string hex = "0" + guid.ToString("N");
            var chars = new char[22];
            for (int i = 0; i < 11; i++)
            {
                int value = Convert.ToInt32(hex.Substring(i * 3, 3), 16);
                chars[i * 2] = IfcChars[value >> 6];
                chars[i * 2 + 1] = IfcChars[value & 63];
            }
            return new string(chars);
        }

        public bool Equals(ReferenceObjectGuid other)
        {
            // The unused fields sit at their defaults, so for two values of one kind only that
            // kind's own part can differ.
            return GuidType == other.GuidType && guid == other.guid && CadmaticId == other.CadmaticId && SpatialHash.Equals(other.SpatialHash);
        }

        public override bool Equals(object obj)
        {
            return obj is ReferenceObjectGuid && Equals((ReferenceObjectGuid)obj);
        }

        public override int GetHashCode()
        {
            return GuidType.GetHashCode() ^ guid.GetHashCode() ^ CadmaticId ^ SpatialHash.GetHashCode();
        }

        public static bool operator ==(ReferenceObjectGuid left, ReferenceObjectGuid right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ReferenceObjectGuid left, ReferenceObjectGuid right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            switch (GuidType)
            {
                case ReferenceObjectGuidType.MicrosoftGuid:
                    return guid.ToString();
                case ReferenceObjectGuidType.CadmaticId:
                    return CadmaticId.ToString();
            }
            return GuidType.ToString();
        }
    }
}
