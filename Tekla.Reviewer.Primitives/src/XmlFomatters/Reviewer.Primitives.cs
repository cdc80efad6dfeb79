namespace Tekla.Reviewer.Primitives.XmlFomatters
{
	using System.Globalization;

	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	/// <summary>
	/// A class capable of serializing <see cref="Tekla.Common.Geometry.UnitVector3"/> typed objects.
	/// </summary>
	public class UnitVector3XmlFormatter : IXmlSerializable
	{
		Tekla.Common.Geometry.UnitVector3? _unitVector3;


		/// <summary>
		/// Constructs a new instance of XmlFormatter of <see cref="Tekla.Common.Geometry.UnitVector3"/> type.
		/// </summary>
		public UnitVector3XmlFormatter()
		{
		}


		/// <summary>
		/// Constructs a new instance of XmlFormatter of <see cref="Tekla.Common.Geometry.UnitVector3"/> type.
		/// </summary>
		/// <param name="unitVector3">The item to be serialized.</param>
		public UnitVector3XmlFormatter(Tekla.Common.Geometry.UnitVector3 unitVector3)
		{
			_unitVector3 = unitVector3;
		}


		/// <summary>
		/// Constructs a new instance of XmlFormatter of <see cref="Tekla.Common.Geometry.UnitVector3"/> type.
		/// </summary>
		/// <param name="unitVector3">The item to be serialized.</param>
		public UnitVector3XmlFormatter(Tekla.Common.Geometry.UnitVector3? unitVector3)
		{
			_unitVector3 = unitVector3;
		}


		#region IXmlSerializable Members

		/// <returns>
		/// Always returns null.
		/// </returns>
		public XmlSchema GetSchema()
		{
			return null;
		}


		/// <summary>
		/// Reads any xml data and stores the <see cref="Tekla.Common.Geometry.UnitVector3"/> type instance 
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			reader.MoveToContent(); // jump to current subtree content.

			if (reader.GetAttribute("xsi:nil") != "true")
			{
				var subtree = reader.ReadSubtree();

				double x = 0.0;
				double y = 0.0;
				double z = 0.0;

				while (subtree.Read())
				{
					if (subtree.NodeType == XmlNodeType.Element)
					{
						if (subtree.Name == "X")
						{
							x = subtree.ReadElementContentAsDouble();
						}

						if (subtree.Name == "Y")
						{
							y = subtree.ReadElementContentAsDouble();
						}

						if (subtree.Name == "Z")
						{
							z = subtree.ReadElementContentAsDouble();
						}
					}
				}

				_unitVector3 = new Tekla.Common.Geometry.UnitVector3(x, y, z);

				reader.ReadEndElement();
			}
			else
			{
				_unitVector3 = null;

				reader.Skip();
			}
		}


		/// <summary>
		/// Writes data for serialization.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			if (_unitVector3 == null)
			{
				writer.WriteAttributeString("xsi", "nil", null, "true");
			}
			else
			{
				Tekla.Common.Geometry.UnitVector3 ref_item = _unitVector3.Value;

				writer.WriteElementString("X", ref_item.X.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString("Y", ref_item.Y.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString("Z", ref_item.Z.ToString(CultureInfo.InvariantCulture));
			}
		}

		#endregion


		/// <inheritdoc />
		public static implicit operator UnitVector3XmlFormatter(Tekla.Common.Geometry.UnitVector3 item)
		{
			return new UnitVector3XmlFormatter(item);
		}


		/// <inheritdoc />
		public static implicit operator UnitVector3XmlFormatter(Tekla.Common.Geometry.UnitVector3? item)
		{
			return new UnitVector3XmlFormatter(item);
		}


		/// <inheritdoc />
		public static implicit operator Tekla.Common.Geometry.UnitVector3(UnitVector3XmlFormatter formatter)
		{
			return formatter._unitVector3.Value;
		}


		/// <inheritdoc />
		public static implicit operator Tekla.Common.Geometry.UnitVector3?(UnitVector3XmlFormatter formatter)
		{
			return formatter._unitVector3;
		}
	}
}
