/*
 * A string-to-string dictionary whose keys compare by invariant-culture rules, serialized to XML
 * as one Entry element per pair, with the key in a key attribute and the value as text. ReadXml
 * adds to whatever the dictionary already holds, skipping other elements and any entry without a
 * key.
 */
namespace Tekla.BIM.Toolkit {
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	[XmlRoot("Dictionary")]
	public sealed class SerializableDictionary : Dictionary<string, string>, IXmlSerializable {
		public SerializableDictionary()
			: base(StringComparer.InvariantCulture) { }

		public XmlSchema GetSchema() {
			return null;
		}

		public void ReadXml(XmlReader reader) {
			reader.MoveToContent();

			if (!reader.IsEmptyElement) {
				while (reader.Read() && reader.NodeType != XmlNodeType.EndElement) {
					if (reader.NodeType == XmlNodeType.Element && reader.Name == "Entry") {
						var key = reader["key"];

						if (key != null) {
							// A self-closing Entry stands for a null value, matching how WriteXml
							// omits text for null; it has no end tag, so ReadEndElement is called
							// only in the other branch.
							if (reader.IsEmptyElement) {
								this.TryAdd(key, (string)null);
							} else {
								this.TryAdd(key, reader.ReadString());
								reader.ReadEndElement();
							}
						}
					}
				}

				reader.ReadEndElement();
			}
		}

		public void WriteXml(XmlWriter writer) {
			foreach (var entry in this) {
				writer.WriteStartElement("Entry");
				writer.WriteAttributeString("key", entry.Key);

				if (entry.Value != null) {
					writer.WriteValue(entry.Value);
				}

				writer.WriteEndElement();
			}
		}
	}
}
