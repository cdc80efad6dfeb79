/*
 * Names a material with an optional colour and compares by value on both, so materials can be
 * matched or used as hash keys. ToString yields only the name.
 */
using System;
using System.Drawing;

namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3Material : IEquatable<Ifc2X3Material>
	{
		public Ifc2X3Material(string materialName, Color? color)
		{
			MaterialName = materialName;
			Color = color;
		}

		public string MaterialName { get; private set; }
		public Color? Color { get; private set; }

        /// <summary>
        /// Color? equality follows System.Drawing.Color, which also weighs whether a colour is
        /// named, so Color.Red and Color.FromArgb(255, 0, 0) are unequal.
        /// </summary>
        public bool Equals(Ifc2X3Material other)
        {
            if (MaterialName.Equals(other.MaterialName))
                return Color.Equals(other.Color);
            return false;
        }

        public override int GetHashCode()
        {
            return MaterialName.GetHashCode() ^ Color.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is Ifc2X3Material && Equals((Ifc2X3Material)obj);
        }

        public override string ToString()
        {
            return MaterialName;
        }
	}
}
