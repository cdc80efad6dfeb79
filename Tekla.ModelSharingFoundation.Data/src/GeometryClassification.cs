using System;
using System.Collections.Generic;

using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Class for object geometry classification data.
    /// </summary>
    /// <remarks>
    /// This object should be immutable.
    /// </remarks>
    public struct GeometryClassification : IEquatable<GeometryClassification>
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="GeometryClassification"/> class.
        /// </summary>
        /// <param name="boundingBoxSize">Size of the bounding box.</param>
        public GeometryClassification(Vector3 boundingBoxSize)
            : this()
        {
            // Bounding-box only: distances are eight zeros, volume is zero and the centroid is the
            // origin. Equals and Similarity read only the box for this type.
            this.GeometryClassificationType = GeometryClassificationType.BoundingBox;
            this.BoundingBoxSize = boundingBoxSize;
            // Every constructor leaves exactly eight distances, which the fixed 0..7 loops below
            // rely on.
            this.Distances = new double[8];
            this.Volume = 0.0;
            this.Centeroid = new Vector3();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GeometryClassification"/> class.
        /// </summary>
        /// <param name="boundingBoxSize">Size of the bounding box.</param>
        /// <param name="distances">The distances.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when distances is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when distances.Count is not 8.</exception>
        public GeometryClassification(Vector3 boundingBoxSize, ICollection<double> distances)
            : this()
        {
            if (distances == null)
            {
                throw new ArgumentNullException("distances");
            }

            // Exactly eight distances are required; any other count is rejected before anything is
            // stored.
            if (distances.Count != 8)
            {
                throw new ArgumentException("distances length does not match 8", "distances");
            }

            this.GeometryClassificationType = GeometryClassificationType.Geometry;
            this.BoundingBoxSize = boundingBoxSize;

            // Convert from collection to arrary in correct order
            int i = 0;
            this.Distances = new double[8];
            // The distances are copied in enumeration order, so the caller's collection order
            // decides each slot. Later changes to that collection do not reach this array.
            foreach (var vec in distances)
            {
                this.Distances[i++] = vec;
            }

            this.Volume = 0.0;
            this.Centeroid = new Vector3();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GeometryClassification"/> class.
        /// </summary>
        /// <param name="boundingBoxSize">Size of the bounding box.</param>
        /// <param name="distances">The distances.</param>
        /// <param name="volume">The volume.</param>
        /// <param name="centeroid">The centeroid.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when distances is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when distances.Count is not 8.</exception>
        public GeometryClassification(Vector3 boundingBoxSize, ICollection<double> distances, double volume, Vector3 centeroid)
            : this()
        {
            if (distances == null)
            {
                throw new ArgumentNullException("distances");
            }

            if (distances.Count != 8)
            {
                throw new ArgumentException("distances length does not match 8", "distances");
            }

            // Solid is the fullest classification: box, distances, volume and centroid.
            this.GeometryClassificationType = GeometryClassificationType.Solid;
            this.BoundingBoxSize = boundingBoxSize;

            // Convert from collection to arrary in correct order
            int i = 0;
            this.Distances = new double[8];
            foreach (var vec in distances)
            {
                this.Distances[i++] = vec;
            }

            this.Volume = volume;
            this.Centeroid = centeroid;
        }
        #endregion

        #region Properties and indexers
        /// <summary>
        /// Gets the centeroid.
        /// </summary>
        /// <value>
        /// The centeroid.
        /// </value>
        public Vector3 Centeroid { get; private set; }

        /// <summary>
        /// Gets the volume.
        /// </summary>
        /// <value>
        /// The volume.
        /// </value>
        public double Volume { get; private set; }

        /// <summary>
        /// Gets the distances.
        /// </summary>
        /// <value>
        /// The distances.
        /// </value>
        public double[] Distances { get; private set; }

        /// <summary>
        /// Gets the size of the bounding box.
        /// </summary>
        /// <value>
        /// The size of the bounding box.
        /// </value>
        public Vector3 BoundingBoxSize { get; private set; }

        /// <summary>
        /// Gets the type of the geometry classification.
        /// </summary>
        /// <value>
        /// The type of the geometry classification.
        /// </value>
        public GeometryClassificationType GeometryClassificationType { get; private set; }
        #endregion

        #region Operator overrides

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="self">The self.</param>
        /// <param name="other">The other.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator ==(GeometryClassification self, GeometryClassification other)
        {
            // The result depends on the left operand's type, because Equals dispatches on this
            // instance's classification only.
            return self.Equals(other);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="self">The self.</param>
        /// <param name="other">The other.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator !=(GeometryClassification self, GeometryClassification other)
        {
            return !self.Equals(other);
        }
        #endregion

        /// <summary>
        /// Determines how similar the specified <see cref="GeometryClassification" /> is to this instance, within tolerance, even when not exactly the same.
        /// </summary>
        /// <param name="other">The <see cref="GeometryClassification" /> to compare with this instance.</param>
        /// <returns>
        /// A similarity value between 0 (not similar) and 1 (identical).
        /// </returns>
        public double Similarity(GeometryClassification other)
        {
            // Invalids are not similar.
            if (this.GeometryClassificationType == GeometryClassificationType.Invalid || other.GeometryClassificationType == GeometryClassificationType.Invalid)
            {
                // If either side is Invalid, the score is always 0.
                return 0.0;
            }

            // Different types always score 0, even when their boxes match exactly.
            if (this.GeometryClassificationType != other.GeometryClassificationType)
            {
                // Well this sure could be extended, but no, that is not the main point here!
                return 0.0;
            }

            // Delta adds up the relative differences of every compared value, so each extra term
            // can only lower the similarity.
            double delta = 0.0;

            switch (this.GeometryClassificationType)
            {
                // Solid adds one volume term and three centroid terms on top of eight distances
                // and three box terms, for up to 15 terms.
                case GeometryClassificationType.Solid:
                    delta = this.GetDeltaForSolid(other, delta);
                    delta = this.GetDeltaForGeometry(other, delta);
                    delta = this.GetDeltaForBoundingBox(other, delta);
                    break;

                case GeometryClassificationType.Geometry:
                    delta = this.GetDeltaForGeometry(other, delta);
                    delta = this.GetDeltaForBoundingBox(other, delta);
                    break;

                case GeometryClassificationType.BoundingBox:
                    delta = this.GetDeltaForBoundingBox(other, delta);
                    break;

                // A type not listed here leaves delta at zero, so such a pair scores 1.
                default:
                    // No need to compare anything.
                    break;
            }

            // Example: boxes 100×50×20 and 100×50×10 give delta 0 + 0 + 10/20 = 0.5, so the
            // similarity is 0.5.
            double similarity = 1.0 - delta;

            // Cancel negatives. That usually means that the difference is rather big.
            if (similarity < 0.0)
            {
                similarity = 0.0;
            }

            return similarity;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Only the box takes part: it is the one value every non-Invalid Equals compares.
            return this.BoundingBoxSize.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to the current <see cref="object" />.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with the current <see cref="object" />.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return obj is GeometryClassification && this.Equals((GeometryClassification)obj);
        }

        /// <summary>
        /// Determines whether the specified <see cref="GeometryClassification" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="GeometryClassification" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="GeometryClassification" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        /// <remarks>
        /// Non-inheriting types are compared up to level of the weakest classification.
        /// </remarks>
        public bool Equals(GeometryClassification other)
        {
            switch (this.GeometryClassificationType)
            {
                // An Invalid left side equals every value, whatever the other side holds.
                case GeometryClassificationType.Invalid:
                    return true;

                case GeometryClassificationType.BoundingBox:
                    // Only this side's type decides what is compared; the other side's type is
                    // never checked.
                    if (this.CheckBoundingBoxEquality(other))
                    {
                        return true;
                    }

                    break;

                case GeometryClassificationType.Geometry:
                    if (this.CheckBoundingBoxEquality(other) && this.CheckGeometryEquality(other))
                    {
                        return true;
                    }

                    break;

                case GeometryClassificationType.Solid:
                    if (this.CheckBoundingBoxEquality(other) && this.CheckGeometryEquality(other) && this.CheckSolidEquality(other))
                    {
                        return true;
                    }

                    break;
            }

            return false;
        }

        /// <summary>
        /// Checks the bounding box equality.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>Boolean indicating the equality.</returns>
        private bool CheckBoundingBoxEquality(GeometryClassification other)
        {
            // This is exact equality with no tolerance; Similarity is the tolerant comparison.
            if (this.BoundingBoxSize.Equals(other.BoundingBoxSize))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the geometry equality.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>Boolean indicating the equality.</returns>
        private bool CheckGeometryEquality(GeometryClassification other)
        {
            // Exact double comparison of all eight slots in order, so reordered distances are
            // unequal.
            for (int i = 0; i < 8; i++)
            {
                if (this.Distances[i] != other.Distances[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the solid equality.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>Boolean indicating the equality.</returns>
        private bool CheckSolidEquality(GeometryClassification other)
        {
            if (this.Volume != other.Volume)
            {
                return false;
            }

            // The centroid components are compared exactly, x, y and z in turn.
            for (int i = 0; i < 3; i++)
            {
                if (this.Centeroid[i] != other.Centeroid[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the delta for solid.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <param name="delta">The delta.</param>
        /// <returns>The delta including check for solid classification.</returns>
        private double GetDeltaForSolid(GeometryClassification other, double delta)
        {
            // Centeroid is a location, do not compare absolutes, but deltas
            double v1 = this.Volume;
            double v2 = other.Volume;
            // The larger volume is put first so the difference is taken relative to it. Example:
            // 1000 and 810 give 0.19, and the root of that adds about 0.436. The root makes small
            // differences weigh more, e.g. 0.01 adds 0.1.
            if (v2 > v1)
            {
                var temp = v2;
                v2 = v1;
                v1 = temp;
            }

            // When the larger volume is within 1e-20 of zero, the volume term is left out
            // entirely.
            if (Math.Abs(v1) > 0.00000000000000000001)
            {
                // Using square root to compensate the effect of too many digits
                delta += Math.Sqrt(Math.Abs((v2 - v1) / v1));
            }

            for (int i = 0; i < 3; i++)
            {
                double cen1 = this.Centeroid[i];
                double cen2 = other.Centeroid[i];
                if (cen2 > cen1)
                {
                    var temp = cen2;
                    cen2 = cen1;
                    cen1 = temp;
                }

                // A component is skipped when the larger value is within 1e-10 of zero. Being a
                // location, the term depends on the origin: 1000 against 1010 adds about 0.01, 0
                // against 10 adds 1, and 5 against -5 adds 2.
                if (Math.Abs(cen1) > 0.0000000001)
                {
                    delta += Math.Abs((cen2 - cen1) / cen1);
                }
            }

            return delta;
        }

        /// <summary>
        /// Gets the delta for geometry.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <param name="delta">The delta.</param>
        /// <returns>The delta including check for geometry classification.</returns>
        private double GetDeltaForGeometry(GeometryClassification other, double delta)
        {
            for (int i = 0; i < 8; i++)
            {
                double dist1 = this.Distances[i];
                double dist2 = other.Distances[i];

                // Dividing by the larger distance keeps each term between 0 and 1 when both values
                // are positive.
                if (dist2 > dist1)
                {
                    var temp = dist2;
                    dist2 = dist1;
                    dist1 = temp;
                }

                // A pair whose larger distance is within 1e-10 of zero adds nothing.
                if (Math.Abs(dist1) > 0.0000000001)
                {
                    delta += Math.Abs((dist2 - dist1) / dist1);
                }
            }

            return delta;
        }

        /// <summary>
        /// Gets the delta for bounding box.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <param name="delta">The delta.</param>
        /// <returns>The delta including check for bounding box classification.</returns>
        private double GetDeltaForBoundingBox(GeometryClassification other, double delta)
        {
            for (int i = 0; i < 3; i++)
            {
                double ext1 = this.BoundingBoxSize[i];
                double ext2 = other.BoundingBoxSize[i];

                // As with the distances, each box side is compared relative to the larger of the
                // two.
                if (ext2 > ext1)
                {
                    var temp = ext2;
                    ext2 = ext1;
                    ext1 = temp;
                }

                // A side whose larger extent is within 1e-10 of zero adds nothing, so two flat
                // boxes do not differ in that axis.
                if (Math.Abs(ext1) > 0.0000000001)
                {
                    delta += Math.Abs((ext2 - ext1) / ext1);
                }
            }

            return delta;
        }
    }
}
