/*
 * Checks that a property declared with an abstract type is written to XML and read back as the
 * concrete type it held.
 */
using System.IO;
using System.Xml.Serialization;
using Tekla.XmlSerialization;
using Xunit;

namespace Tekla.Tests
{
    public abstract class Criteria
    {
    }

    public class NamedCriteria : Criteria
    {
        public string Name { get; set; }
    }

    public class Holder
    {
        /// <summary>
        /// Naming the formatter as the element type routes the abstract Criteria property through
        /// XmlFormatter&lt;Criteria&gt; when writing and reading.
        /// </summary>
        [XmlElement(Type = typeof(XmlFormatter<Criteria>))]
        public Criteria Criteria { get; set; }
    }

    public class XmlFormatterTests
    {
        [Fact]
        public void AbstractlyTypedValueReadsBackAsItsRuntimeType()
        {
            var writer = new StringWriter();
            writer.WriteXml(new Holder { Criteria = new NamedCriteria { Name = "walls" } });

            var holder = new StringReader(writer.ToString()).ReadXml<Holder>();

            Assert.Equal("walls", Assert.IsType<NamedCriteria>(holder.Criteria).Name);
        }
    }
}
