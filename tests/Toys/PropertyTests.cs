/*
 * Tests that PropertyStorage and its Property entries survive XML, nested indented XML and binary
 * serialization. It also checks that Clone copies deeply and that Update merges correctly. Sample
 * builds one enum, one bool and one string property, and AssertSample is the shared check every
 * round trip has to pass. The string value holds XML special characters, so the XML tests also
 * cover escaping.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;
using Xunit;
using Zaltenor.Toys;

namespace Zaltenor.Tests
{
    public class PropertyTests
    {
        static PropertyStorage Sample()
        {
            var ps = new PropertyStorage();
            // Enum properties take an index into their possible values, so index 1 makes the value
            // "high".
            ps.Add("mode", new Property(1, new[] { "low", "high", "max" }, "Mode"));
            ps.Add("on", new Property(true, "Switch"));
            ps.Add("name", new Property("a & <b>", "Name"));
            return ps;
        }

        static void AssertSample(PropertyStorage ps)
        {
            Assert.Equal(3, ps.Count);
            Assert.Equal("high", ps["mode"].Value);
            Assert.Equal(Property.ValueType.Enum, ps["mode"].Type);
            Assert.Equal(new[] { "low", "high", "max" }, ps["mode"].PossibleValues);
            // A bool property reports "TRUE" and "FALSE" as its possible values.
            Assert.Equal(new[] { "TRUE", "FALSE" }, ps["on"].PossibleValues);
            Assert.Equal("a & <b>", ps["name"].Value);
            Assert.Equal("Name", ps["name"].Description);
        }

        [Fact]
        public void StorageXmlRoundTrip()
        {
            var ser = new XmlSerializer(typeof(PropertyStorage));
            var sw = new StringWriter();
            ser.Serialize(sw, Sample());
            AssertSample((PropertyStorage)ser.Deserialize(new StringReader(sw.ToString())));
        }

        public class Settings
        {
            /// <summary>
            /// Nesting the storage in a field puts it inside another element. Reading it must stop
            /// at its own end tag and leave the reader where the outer serializer expects it.
            /// </summary>
            public PropertyStorage Storage = Sample();
        }

        [Fact]
        public void StorageReadFromIndentedXml()
        {
            var ser = new XmlSerializer(typeof(Settings));
            var sw = new StringWriter();
            // Indentation adds whitespace nodes between elements, and the storage's reader has to
            // step over them.
            ser.Serialize(XmlWriter.Create(sw, new XmlWriterSettings { Indent = true }), new Settings());
            AssertSample(((Settings)ser.Deserialize(XmlReader.Create(new StringReader(sw.ToString())))).Storage);
        }

        [Fact]
        public void StorageBinaryRoundTrip()
        {
            var f = new BinaryFormatter();
            var ms = new MemoryStream();
            f.Serialize(ms, Sample());
            // The stream has to be rewound before reading back what was just written.
            ms.Position = 0;
            AssertSample((PropertyStorage)f.Deserialize(ms));
        }

        [Fact]
        public void CloneIsDeep()
        {
            var ps = Sample();
            var copy = (PropertyStorage)ps.Clone();
            copy["name"].Value = "changed";
            // Changing an element of the copy's list must leave the original's list intact, so the
            // arrays are copied, not shared.
            copy["mode"].PossibleValues[0] = "changed";
            AssertSample(ps);
            Assert.Equal("changed", copy["name"].Value);
        }

        [Fact]
        public void UpdateKeepsValueOnlyWhenStillAllowed()
        {
            var p = new Property(1, new[] { "a", "b" }, "old");
            // The old value "b" is still in the new list, so it is kept, while the description and
            // the list are replaced.
            p.Update(new Property(0, new[] { "b", "c" }, "new"));
            Assert.Equal("b", p.Value);
            Assert.Equal("new", p.Description);
            Assert.Equal(new[] { "b", "c" }, p.PossibleValues);

            p.Update(new Property(1, new[] { "x", "y" }, "new"));
            // "b" is not in {x, y}, so the incoming value at index 1, "y", is taken.
            Assert.Equal("y", p.Value);

            p.Update(new Property(5, "int"));
            // An incoming property of a different type replaces both type and value.
            Assert.Equal(Property.ValueType.Int, p.Type);
            Assert.Equal("5", p.Value);
        }

        [Fact]
        public void ArrayValueRoundTripsEscapedElements()
        {
            var items = new[] { "a>b", "c&d", "&gt;", "" };
            var p = new Property(items, "list");
            // Elements holding '>', '&', a literal "&gt;" and an empty string all come back
            // unchanged, so the array encoding escapes its elements reversibly.
            Assert.Equal(items, p.ValueToArray());
            // A plain string value gives a one-element array.
            Assert.Equal(new[] { "plain" }, new Property("plain").ValueToArray());
        }
    }
}
