using System.IO;
using System.Xml.Serialization;

namespace Gardenor.Common.Helpers
{
    /// <summary>
    /// Reads and writes one object as an XML file. Errors reach the caller.
    /// </summary>
    public static class XmlSerializeHelper
    {
        public static void SaveToFile<T>(T obj, string file)
        {
            using (FileStream stream = File.Create(file))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, obj);
            }
        }

        public static T LoadFromFile<T>(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
