/*
 * Checks the Serializer helpers: name/value pairs are packed into a keys string and a values
 * string and read back, and an object round-trips through XML text.
 */
using System.Collections.Specialized;
using Valbeto.Common.Components;
using Xunit;

namespace Tests.Valbeto
{
    public class SerializerTests
    {
        [Fact]
        public void NameValuePairsSurviveBeingPackedIntoTwoStrings()
        {
            NameValueCollection nvc = new NameValueCollection();
            nvc["title"] = "Hello & <welcome>";
            nvc["pageSize"] = "5";
            nvc["empty"] = "";
            string keys = null, values = null;

            // The final true keeps empty values; the next test shows they are dropped without it.
            Serializer.ConvertFromNameValueCollection(nvc, ref keys, ref values, true);
            NameValueCollection back = Serializer.ConvertToNameValueCollection(keys, values);

            Assert.Equal("Hello & <welcome>", back["title"]);
            Assert.Equal("5", back["pageSize"]);
            Assert.Equal("", back["empty"]);
        }

        [Fact]
        public void EmptyValuesAreLeftOutUnlessAllowed()
        {
            NameValueCollection nvc = new NameValueCollection();
            nvc["a"] = "";
            nvc["b"] = "x";
            string keys = null, values = null;

            Serializer.ConvertFromNameValueCollection(nvc, ref keys, ref values);

            NameValueCollection back = Serializer.ConvertToNameValueCollection(keys, values);
            Assert.Null(back["a"]);
            Assert.Equal("x", back["b"]);
        }

        [Fact]
        public void SliceBeyondTheValuesIsSkipped()
        {
            // Each key entry gives a start and length in the values string: a takes 2 characters
            // from 0, giving xy, while b asks for 10 from 2 in a 3-character string and is
            // skipped.
            NameValueCollection back = Serializer.ConvertToNameValueCollection("a:S:0:2:b:S:2:10:", "xyz");

            Assert.Equal("xy", back["a"]);
            Assert.Null(back["b"]);
        }

        /// <summary>
        /// A public nested type with public fields, for the XML round trip.
        /// </summary>
        public class Settings
        {
            public string Name;
            public int Size;
        }

        [Fact]
        public void ObjectRoundTripsThroughXmlText()
        {
            string xml = Serializer.ConvertToString(new Settings { Name = "n", Size = 3 });
            Settings back = (Settings)Serializer.ConvertToObject(xml, typeof(Settings));

            Assert.Equal("n", back.Name);
            Assert.Equal(3, back.Size);
        }
    }
}
