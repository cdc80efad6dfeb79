/*
 * Holds nine doubles, V0 to V8, as one fixed-size value. The public constructor fills them from a
 * collection of exactly nine values in enumeration order. Empty is a shared instance with all nine
 * set to 0.
 */
using System.Collections.Generic;

namespace Tekla.ModelSharingFoundation.Data
{
    public struct ReferenceObjectSpatialHash
    {
        public static ReferenceObjectSpatialHash Empty { get; private set; }

        /// <summary>
        /// Runs once before the type is first used, so Empty is ready whenever any member is
        /// touched.
        /// </summary>
        static ReferenceObjectSpatialHash()
        {
            Empty = new ReferenceObjectSpatialHash(0);
        }

        public ReferenceObjectSpatialHash(ICollection<double> hashValues) : this()
        {
            // A null collection, or one without exactly nine values, leaves all nine at 0, the
            // same contents as Empty; eight values, for example, are dropped entirely rather than
            // padded.
            V0 = V1 = V2 = V3 = V4 = V5 = V6 = V7 = V8 = 0;
            if (hashValues != null && hashValues.Count == 9)
            {
                int index = 0;
                // For a List, the first element goes to V0 and the ninth to V8.
                foreach (double value in hashValues)
                {
                    switch (index)
                    {
                        case 0:
                            V0 = value;
                            break;
                        case 1:
                            V1 = value;
                            break;
                        case 2:
                            V2 = value;
                            break;
                        case 3:
                            V3 = value;
                            break;
                        case 4:
                            V4 = value;
                            break;
                        case 5:
                            V5 = value;
                            break;
                        case 6:
                            V6 = value;
                            break;
                        case 7:
                            V7 = value;
                            break;
                        case 8:
                            V8 = value;
                            break;
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Used only by the static constructor to build Empty; this() lets the property setters run
        /// inside the struct constructor.
        /// </summary>
        private ReferenceObjectSpatialHash(double initialValue)
            : this()
        {
            V0 = V1 = V2 = V3 = V4 = V5 = V6 = V7 = V8 = initialValue;
        }

        public double V8 { get; private set; }

        public double V7 { get; private set; }

        public double V6 { get; private set; }

        public double V5 { get; private set; }

        public double V4 { get; private set; }

        public double V3 { get; private set; }

        public double V2 { get; private set; }

        public double V1 { get; private set; }

        public double V0 { get; private set; }
    }
}
