/*
 * Represents a color as four byte components, red, green, blue and alpha, with value equality and
 * XML serialization as one text node of four space-separated numbers. The named static colors are
 * built with the three-argument constructor, which makes them fully opaque. Properties can be set
 * only by the constructors and by ReadXml, which parses the text that WriteXml produces.
 */
namespace Tekla.BIM.Toolkit {
	using System;
	using System.Globalization;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	/// <summary>
	/// A struct, so copies are independent: casting to IXmlSerializable boxes a copy, and ReadXml
	/// called through that reference changes the box, not the original variable or a static field
	/// such as Red.
	/// </summary>
	public struct RGBA : IEquatable<RGBA>, IXmlSerializable {
		/// <summary>
		/// Transparent is the only predefined color with alpha 0; its other components are zero as
		/// well, so it equals default(RGBA).
		/// </summary>
		public static readonly RGBA Transparent = new RGBA(0x00, 0x00, 0x00, 0x00);
		/// <summary>
		/// Every color from here down uses the three-argument constructor and so has alpha 0xFF.
		/// </summary>
		public static readonly RGBA AliceBlue = new RGBA(0xF0, 0xF8, 0xFF);
		public static readonly RGBA AntiqueWhite = new RGBA(0xFA, 0xEB, 0xD7);
		/// <summary>
		/// Aqua has the same components as Cyan below, so Aqua == Cyan is true and the two act as
		/// the same key in dictionaries and sets.
		/// </summary>
		public static readonly RGBA Aqua = new RGBA(0x00, 0xFF, 0xFF);
		public static readonly RGBA Aquamarine = new RGBA(0x7F, 0xFF, 0xD4);
		public static readonly RGBA Azure = new RGBA(0xF0, 0xFF, 0xFF);
		public static readonly RGBA Beige = new RGBA(0xF5, 0xF5, 0xDC);
		public static readonly RGBA Bisque = new RGBA(0xFF, 0xE4, 0xC4);
		public static readonly RGBA Black = new RGBA(0x00, 0x00, 0x00);
		public static readonly RGBA BlanchedAlmond = new RGBA(0xFF, 0xEB, 0xCD);
		public static readonly RGBA Blue = new RGBA(0x00, 0x00, 0xFF);
		public static readonly RGBA BlueViolet = new RGBA(0x8A, 0x2B, 0xE2);
		public static readonly RGBA Brown = new RGBA(0xA5, 0x2A, 0x2A);
		public static readonly RGBA Burlywood = new RGBA(0xDE, 0xB8, 0x87);
		public static readonly RGBA CadetBlue = new RGBA(0x5F, 0x9E, 0xA0);
		public static readonly RGBA Chartreuse = new RGBA(0x7F, 0xFF, 0x00);
		public static readonly RGBA Chocolate = new RGBA(0xD2, 0x69, 0x1E);
		public static readonly RGBA Coral = new RGBA(0xFF, 0x7F, 0x50);
		public static readonly RGBA Cornflower = new RGBA(0x64, 0x95, 0xED);
		public static readonly RGBA Cornsilk = new RGBA(0xFF, 0xF8, 0xDC);
		public static readonly RGBA Crimson = new RGBA(0xDC, 0x14, 0x3C);
		public static readonly RGBA Cyan = new RGBA(0x00, 0xFF, 0xFF);
		public static readonly RGBA DarkBlue = new RGBA(0x00, 0x00, 0x8B);
		public static readonly RGBA DarkCyan = new RGBA(0x00, 0x8B, 0x8B);
		public static readonly RGBA DarkGoldenrod = new RGBA(0xB8, 0x86, 0x0B);
		public static readonly RGBA DarkGray = new RGBA(0xA9, 0xA9, 0xA9);
		public static readonly RGBA DarkGreen = new RGBA(0x00, 0x64, 0x00);
		public static readonly RGBA DarkKhaki = new RGBA(0xBD, 0xB7, 0x6B);
		public static readonly RGBA DarkMagenta = new RGBA(0x8B, 0x00, 0x8B);
		public static readonly RGBA DarkOliveGreen = new RGBA(0x55, 0x6B, 0x2F);
		public static readonly RGBA DarkOrange = new RGBA(0xFF, 0x8C, 0x00);
		public static readonly RGBA DarkOrchid = new RGBA(0x99, 0x32, 0xCC);
		public static readonly RGBA DarkRed = new RGBA(0x8B, 0x00, 0x00);
		public static readonly RGBA DarkSalmon = new RGBA(0xE9, 0x96, 0x7A);
		public static readonly RGBA DarkSeaGreen = new RGBA(0x8F, 0xBC, 0x8F);
		public static readonly RGBA DarkSlateBlue = new RGBA(0x48, 0x3D, 0x8B);
		public static readonly RGBA DarkSlateGray = new RGBA(0x2F, 0x4F, 0x4F);
		public static readonly RGBA DarkTurquoise = new RGBA(0x00, 0xCE, 0xD1);
		public static readonly RGBA DarkViolet = new RGBA(0x94, 0x00, 0xD3);
		public static readonly RGBA DeepPink = new RGBA(0xFF, 0x14, 0x93);
		public static readonly RGBA DeepSkyBlue = new RGBA(0x00, 0xBF, 0xFF);
		public static readonly RGBA DimGray = new RGBA(0x69, 0x69, 0x69);
		public static readonly RGBA DodgerBlue = new RGBA(0x1E, 0x90, 0xFF);
		public static readonly RGBA Firebrick = new RGBA(0xB2, 0x22, 0x22);
		public static readonly RGBA FloralWhite = new RGBA(0xFF, 0xFA, 0xF0);
		public static readonly RGBA ForestGreen = new RGBA(0x22, 0x8B, 0x22);
		/// <summary>
		/// Fuchsia and Magenta share components, so they compare equal.
		/// </summary>
		public static readonly RGBA Fuchsia = new RGBA(0xFF, 0x00, 0xFF);
		public static readonly RGBA Gainsboro = new RGBA(0xDC, 0xDC, 0xDC);
		public static readonly RGBA GhostWhite = new RGBA(0xF8, 0xF8, 0xFF);
		public static readonly RGBA Gold = new RGBA(0xFF, 0xD7, 0x00);
		public static readonly RGBA Goldenrod = new RGBA(0xDA, 0xA5, 0x20);
		public static readonly RGBA Gray = new RGBA(0x80, 0x80, 0x80);
		public static readonly RGBA Green = new RGBA(0x00, 0x80, 0x00);
		public static readonly RGBA GreenYellow = new RGBA(0xAD, 0xFF, 0x2F);
		public static readonly RGBA Honeydew = new RGBA(0xF0, 0xFF, 0xF0);
		public static readonly RGBA HotPink = new RGBA(0xFF, 0x69, 0xB4);
		public static readonly RGBA IndianRed = new RGBA(0xCD, 0x5C, 0x5C);
		public static readonly RGBA Indigo = new RGBA(0x4B, 0x00, 0x82);
		public static readonly RGBA Ivory = new RGBA(0xFF, 0xFF, 0xF0);
		public static readonly RGBA Khaki = new RGBA(0xF0, 0xE6, 0x8C);
		public static readonly RGBA Lavender = new RGBA(0xE6, 0xE6, 0xFA);
		public static readonly RGBA LavenderBlush = new RGBA(0xFF, 0xF0, 0xF5);
		public static readonly RGBA LawnGreen = new RGBA(0x7C, 0xFC, 0x00);
		public static readonly RGBA LaserLemon = new RGBA(0xFF, 0xFF, 0x54);
		public static readonly RGBA LemonChiffon = new RGBA(0xFF, 0xFA, 0xCD);
		public static readonly RGBA LightBlue = new RGBA(0xAD, 0xD8, 0xE6);
		public static readonly RGBA LightCoral = new RGBA(0xF0, 0x80, 0x80);
		public static readonly RGBA LightCyan = new RGBA(0xE0, 0xFF, 0xFF);
		public static readonly RGBA LightGoldenrod = new RGBA(0xFA, 0xFA, 0xD2);
		public static readonly RGBA LightGray = new RGBA(0xD3, 0xD3, 0xD3);
		public static readonly RGBA LightGreen = new RGBA(0x90, 0xEE, 0x90);
		public static readonly RGBA LightPink = new RGBA(0xFF, 0xB6, 0xC1);
		public static readonly RGBA LightSalmon = new RGBA(0xFF, 0xA0, 0x7A);
		public static readonly RGBA LightSeaGreen = new RGBA(0x20, 0xB2, 0xAA);
		public static readonly RGBA LightSkyBlue = new RGBA(0x87, 0xCE, 0xFA);
		public static readonly RGBA LightSlateGray = new RGBA(0x77, 0x88, 0x99);
		public static readonly RGBA LightSteelBlue = new RGBA(0xB0, 0xC4, 0xDE);
		public static readonly RGBA LightYellow = new RGBA(0xFF, 0xFF, 0xE0);
		public static readonly RGBA Lime = new RGBA(0x00, 0xFF, 0x00);
		public static readonly RGBA LimeGreen = new RGBA(0x32, 0xCD, 0x32);
		public static readonly RGBA Linen = new RGBA(0xFA, 0xF0, 0xE6);
		public static readonly RGBA Magenta = new RGBA(0xFF, 0x00, 0xFF);
		public static readonly RGBA Maroon = new RGBA(0x7F, 0x00, 0x00);
		public static readonly RGBA MediumAquamarine = new RGBA(0x66, 0xCD, 0xAA);
		public static readonly RGBA MediumBlue = new RGBA(0x00, 0x00, 0xCD);
		public static readonly RGBA MediumOrchid = new RGBA(0xBA, 0x55, 0xD3);
		public static readonly RGBA MediumPurple = new RGBA(0x93, 0x70, 0xDB);
		public static readonly RGBA MediumSeaGreen = new RGBA(0x3C, 0xB3, 0x71);
		public static readonly RGBA MediumSlateBlue = new RGBA(0x7B, 0x68, 0xEE);
		public static readonly RGBA MediumSpringGreen = new RGBA(0x00, 0xFA, 0x9A);
		public static readonly RGBA MediumTurquoise = new RGBA(0x48, 0xD1, 0xCC);
		public static readonly RGBA MediumVioletRed = new RGBA(0xC7, 0x15, 0x85);
		public static readonly RGBA MidnightBlue = new RGBA(0x19, 0x19, 0x70);
		public static readonly RGBA MintCream = new RGBA(0xF5, 0xFF, 0xFA);
		public static readonly RGBA MistyRose = new RGBA(0xFF, 0xE4, 0xE1);
		public static readonly RGBA Moccasin = new RGBA(0xFF, 0xE4, 0xB5);
		public static readonly RGBA NavajoWhite = new RGBA(0xFF, 0xDE, 0xAD);
		public static readonly RGBA Navy = new RGBA(0x00, 0x00, 0x80);
		public static readonly RGBA OldLace = new RGBA(0xFD, 0xF5, 0xE6);
		public static readonly RGBA Olive = new RGBA(0x80, 0x80, 0x00);
		public static readonly RGBA OliveDrab = new RGBA(0x6B, 0x8E, 0x23);
		public static readonly RGBA Orange = new RGBA(0xFF, 0xA5, 0x00);
		public static readonly RGBA OrangeRed = new RGBA(0xFF, 0x45, 0x00);
		public static readonly RGBA Orchid = new RGBA(0xDA, 0x70, 0xD6);
		public static readonly RGBA PaleGoldenrod = new RGBA(0xEE, 0xE8, 0xAA);
		public static readonly RGBA PaleGreen = new RGBA(0x98, 0xFB, 0x98);
		public static readonly RGBA PaleTurquoise = new RGBA(0xAF, 0xEE, 0xEE);
		public static readonly RGBA PaleVioletRed = new RGBA(0xDB, 0x70, 0x93);
		public static readonly RGBA PapayaWhip = new RGBA(0xFF, 0xEF, 0xD5);
		public static readonly RGBA PeachPuff = new RGBA(0xFF, 0xDA, 0xB9);
		public static readonly RGBA Peru = new RGBA(0xCD, 0x85, 0x3F);
		public static readonly RGBA Pink = new RGBA(0xFF, 0xC0, 0xCB);
		public static readonly RGBA Plum = new RGBA(0xDD, 0xA0, 0xDD);
		public static readonly RGBA PowderBlue = new RGBA(0xB0, 0xE0, 0xE6);
		public static readonly RGBA Purple = new RGBA(0x7F, 0x00, 0x7F);
		public static readonly RGBA Red = new RGBA(0xFF, 0x00, 0x00);
		public static readonly RGBA RosyBrown = new RGBA(0xBC, 0x8F, 0x8F);
		public static readonly RGBA RoyalBlue = new RGBA(0x41, 0x69, 0xE1);
		public static readonly RGBA SaddleBrown = new RGBA(0x8B, 0x45, 0x13);
		public static readonly RGBA Salmon = new RGBA(0xFA, 0x80, 0x72);
		public static readonly RGBA SandyBrown = new RGBA(0xF4, 0xA4, 0x60);
		public static readonly RGBA SeaGreen = new RGBA(0x2E, 0x8B, 0x57);
		public static readonly RGBA Seashell = new RGBA(0xFF, 0xF5, 0xEE);
		public static readonly RGBA Sienna = new RGBA(0xA0, 0x52, 0x2D);
		public static readonly RGBA Silver = new RGBA(0xC0, 0xC0, 0xC0);
		public static readonly RGBA SkyBlue = new RGBA(0x87, 0xCE, 0xEB);
		public static readonly RGBA SlateBlue = new RGBA(0x6A, 0x5A, 0xCD);
		public static readonly RGBA SlateGray = new RGBA(0x70, 0x80, 0x90);
		public static readonly RGBA Snow = new RGBA(0xFF, 0xFA, 0xFA);
		public static readonly RGBA SpringGreen = new RGBA(0x00, 0xFF, 0x7F);
		public static readonly RGBA SteelBlue = new RGBA(0x46, 0x82, 0xB4);
		public static readonly RGBA Tan = new RGBA(0xD2, 0xB4, 0x8C);
		public static readonly RGBA Teal = new RGBA(0x00, 0x80, 0x80);
		public static readonly RGBA Thistle = new RGBA(0xD8, 0xBF, 0xD8);
		public static readonly RGBA Tomato = new RGBA(0xFF, 0x63, 0x47);
		public static readonly RGBA Turquoise = new RGBA(0x40, 0xE0, 0xD0);
		public static readonly RGBA Violet = new RGBA(0xEE, 0x82, 0xEE);
		public static readonly RGBA Wheat = new RGBA(0xF5, 0xDE, 0xB3);
		public static readonly RGBA White = new RGBA(0xFF, 0xFF, 0xFF);
		public static readonly RGBA WhiteSmoke = new RGBA(0xF5, 0xF5, 0xF5);
		public static readonly RGBA Yellow = new RGBA(0xFF, 0xFF, 0x00);
		public static readonly RGBA YellowGreen = new RGBA(0x9A, 0xCD, 0x32);

		/// <summary>
		/// Opaque shortcut: chains to the four-argument constructor with alpha fixed at 0xFF, the
		/// largest byte value.
		/// </summary>
		public RGBA(byte r, byte g, byte b)
			: this(r, g, b, 0xFF) { }

		/// <summary>
		/// The this() call zero-initializes the struct first; older language versions require this
		/// before a struct constructor may use the auto-property setters below.
		/// </summary>
		public RGBA(byte r, byte g, byte b, byte a)
			: this() {
			this.R = r;
			this.G = g;
			this.B = b;
			this.A = a;
		}

		/// <summary>
		/// Setters are private, so values change only in the constructors and in ReadXml; a struct
		/// method may assign its own properties, which is how deserialization fills an instance.
		/// </summary>
		public byte R { get; private set; }
		public byte G { get; private set; }
		public byte B { get; private set; }
		public byte A { get; private set; }

		/// <summary>
		/// Must use the same components as Equals: two colors that compare equal have to produce
		/// equal hash codes for dictionaries and sets to find them.
		/// </summary>
		public override int GetHashCode() {
			return HashCode.GetHashCode(R, G, B, A);
		}

		/// <summary>
		/// Null or any non-RGBA object yields false; a boxed RGBA is unboxed and compared component
		/// by component.
		/// </summary>
		public override bool Equals(object other) {
			return other is RGBA ? this.Equals((RGBA)other) : false;
		}

		/// <summary>
		/// All four components count, so two colors that differ only in alpha, such as Black and
		/// Transparent, are not equal.
		/// </summary>
		public bool Equals(RGBA other) {
			return R == other.R && G == other.G && B == other.B && A == other.A;
		}

		/// <summary>
		/// Both operators go through Equals, so ==, != and Equals always agree.
		/// </summary>
		public static bool operator ==(RGBA a, RGBA b) {
			return a.Equals(b);
		}

		public static bool operator !=(RGBA a, RGBA b) {
			return !a.Equals(b);
		}

		/// <summary>
		/// Invariant culture keeps the output the same on every machine; Red prints as R = 255, G =
		/// 0, B = 0, A = 255.
		/// </summary>
		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "R = {0}, G = {1}, B = {2}, A = {3}", R, G, B, A);
		}

		XmlSchema IXmlSerializable.GetSchema() {
			return null;
		}

		/// <summary>
		/// Fills this instance from the element's text; when the text does not hold exactly four
		/// components, the instance keeps the values it already had.
		/// </summary>
		void IXmlSerializable.ReadXml(XmlReader reader) {
			// Skips comments, whitespace and similar nodes so the reader sits on the element
			// itself before IsEmptyElement is checked.
			reader.MoveToContent();

			if (!reader.IsEmptyElement) {
				// Splits only on the space character; RemoveEmptyEntries absorbs repeated spaces,
				// so "255  0 0 255" still gives four parts, while tabs or line breaks are not
				// separators and merge neighbouring numbers into one part.
				var components = reader.ReadString().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

				// Any other count is ignored without error: "255 0 0" leaves all four components
				// unchanged.
				if (components.Length == 4) {
					// XmlConvert.ToByte throws for text that is not a byte, such as 256 or -1;
					// components are assigned one at a time, so when the third one throws, R and G
					// already hold their new values.
					R = XmlConvert.ToByte(components[0]);
					G = XmlConvert.ToByte(components[1]);
					B = XmlConvert.ToByte(components[2]);
					A = XmlConvert.ToByte(components[3]);
				}

				// Consumes the closing tag so the caller's reader continues after this element.
				reader.ReadEndElement();
			} else {
				// A self-closing element has no end tag; a single Read moves past it, and the
				// color keeps its current components.
				reader.Read();
			}
		}

		/// <summary>
		/// Writes text only, with no element of its own, because the serializer has already opened
		/// the enclosing element; the output, such as "255 255 255 255" for White, is exactly the
		/// four-part form ReadXml accepts.
		/// </summary>
		void IXmlSerializable.WriteXml(XmlWriter writer) {
			writer.WriteString(string.Join(
				" ",
				XmlConvert.ToString(R),
				XmlConvert.ToString(G),
				XmlConvert.ToString(B),
				XmlConvert.ToString(A)));
		}
	}
}
