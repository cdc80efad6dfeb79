/*
 * Describes a measurement between two picks, with a length unit and a display unit and format.
 * Clone copies both picks deeply, but Equals and GetHashCode look only at Start and End, so two
 * measurements that differ only in unit settings compare equal.
 */
using System;
using Tekla.BIM.Quantities;

namespace Tekla.Reviewer.Primitives
{
    public class Measurement: IEquatable<Measurement>, ICloneable
    {
        public Measurement()
        {
            // Starting with empty picks keeps Equals and GetHashCode from meeting null Start or
            // End on a new instance.
            Start = new MeasurementPick();
            End = new MeasurementPick();
        }

        public Measurement Clone()
        {
            // Cloning the picks rather than copying the references means editing the copy's picks
            // leaves this instance unchanged.
            return new Measurement
                   {
                       Start = Start.Clone(),
                       End = End.Clone(),
                       UnitType = UnitType,
                       QuantityUnit = QuantityUnit,
                       QuantityUnitFormat = QuantityUnitFormat
                   };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public MeasurementPick Start { get; set; }

        public MeasurementPick End { get; set; }

        public LengthUnit UnitType { get; set; }

        /// <summary>
        /// Measurement unit
        /// </summary>
        public string QuantityUnit { get; set; }

        /// <summary>
        /// Measurement format string, e.g. "N2"
        /// </summary>
        public string QuantityUnitFormat { get; set; }

        public bool Equals(Measurement other)
        {
            return Start.Equals(other.Start) && End.Equals(other.End);
        }

        public override bool Equals(object obj)
        {
            return obj is Measurement && Equals((Measurement) obj);
        }

        public override int GetHashCode()
        {
            // Summing the two pick hashes stays consistent with Equals, which compares only these
            // two picks.
            return Start.GetHashCode() + End.GetHashCode();
        }
    }
}
