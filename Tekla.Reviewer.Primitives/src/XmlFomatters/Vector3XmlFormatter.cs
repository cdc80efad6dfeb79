namespace Tekla.Reviewer.Primitives.XmlFomatters
{
	using System.Globalization;

	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	/// <summary>
	/// A class capable of serializing <see cref="Tekla.Common.Geometry.Vector3"/> typed objects.
	/// </summary>
	public class Vector3XmlFormatter : IXmlSerializable
	{
		Tekla.Common.Geometry.Vector3? _vector3;


		/// <summary>
		/// Constructs a new instance of XmlFormatter of <see cref="Tekla.Common.Geometry.Vector3"/> type.
		/// </summary>
		public Vector3XmlFormatter()
		{
		}


		/// <summary>
		/// Constructs a new instance of XmlFormatter of <see cref="Tekla.Common.Geometry.Vector3"/> type.
		/// </summary>
		/// <param name="vector3">The item to be serialized.</param>
		public Vector3XmlFormatter(Tekla.Common.Geometry.Vector3 vector3)
		{
			_vector3 = vector3;
		}


		/// <summary>
		/// Constructs a new instance of XmlFormatter of <see cref="Tekla.Common.Geometry.Vector3"/> type.
		/// </summary>
		/// <param name="vector3">The item to be serialized.</param>
		public Vector3XmlFormatter(Tekla.Common.Geometry.Vector3? vector3)
		{
			_vector3 = vector3;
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
		/// Reads any xml data and stores the <see cref="Tekla.Common.Geometry.Vector3"/> type instance 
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

				_vector3 = new Tekla.Common.Geometry.Vector3(x, y, z);

				reader.ReadEndElement();
			}
			else
			{
				_vector3 = null;
				reader.Skip();
			}
		}


		/// <summary>
		/// Writes data for serialization.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			if (_vector3 == null)
			{
				writer.WriteAttributeString("xsi", "nil", null, "true");
			}
			else
			{
				var ref_item = _vector3.Value;

				writer.WriteElementString("X", ref_item.X.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString("Y", ref_item.Y.ToString(CultureInfo.InvariantCulture));
				writer.WriteElementString("Z", ref_item.Z.ToString(CultureInfo.InvariantCulture));
			}
		}

		#endregion


		/// <inheritdoc />
		public static implicit operator Vector3XmlFormatter(Tekla.Common.Geometry.Vector3 item)
		{
			return new Vector3XmlFormatter(item);
		}


		/// <inheritdoc />
		public static implicit operator Vector3XmlFormatter(Tekla.Common.Geometry.Vector3? item)
		{
			return new Vector3XmlFormatter(item);
		}


		/// <inheritdoc />
		public static implicit operator Tekla.Common.Geometry.Vector3(Vector3XmlFormatter formatter)
		{
			return formatter._vector3.Value;
		}


		/// <inheritdoc />
		public static implicit operator Tekla.Common.Geometry.Vector3?(Vector3XmlFormatter formatter)
		{
			return formatter._vector3;
		}
	}
}
