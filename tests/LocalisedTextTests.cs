/*
 * Checks how BaseRoutine.GetStringCheck turns ArcException texts and resource keys into messages,
 * using an in-memory resource set behind a small ResourceManager. An exception whose message is
 * ArcError XML has its MessageID looked up and filled from the comma-separated Parameters. Plain
 * text passes through, and without a ResourceManager the MessageString is returned. For a key,
 * missing arguments, a bad format pattern and an unknown key each produce a flagged string.
 */
using System.Globalization;
using System.IO;
using System.Resources;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class LocalisedTextTests
    {
        [Fact]
        public void ArcErrorMessageIsLookedUpAndFilledWithItsParameters()
        {
            ResourceManager rm = Texts();

            // The Parameters S1,,L1 fill {0} and {1} with S1 and L1, so the empty middle entry
            // does not take a slot.
            string text = BaseRoutine.GetStringCheck(rm, new ArcException("<ArcError><MessageID>msg_Box</MessageID><Parameters>S1,,L1</Parameters><MessageString>raw</MessageString></ArcError>"));

            Assert.Equal("Box S1 of lot L1", text);
            Assert.Equal("Plain text", BaseRoutine.GetStringCheck(rm, new ArcException("<ArcError><MessageID>msg_Plain</MessageID></ArcError>")));
            Assert.Equal("plain failure", BaseRoutine.GetStringCheck(rm, new ArcException("plain failure")));
            Assert.Equal("raw", BaseRoutine.GetStringCheck(new ArcException("<ArcError><MessageID>msg_Box</MessageID><MessageString>raw</MessageString></ArcError>")));
        }

        [Theory]
        [InlineData("msg_Box", new[] { "S1" }, "Box {0} of lot {1} ERROR NBR PARAM  /S1")]
        [InlineData("msg_Bad", new[] { "S1" }, "Bad {0} {x} ERROR PARAM  /S1")]
        [InlineData("msg_None", new[] { "S1" }, "msg_None TAG MESSAGE UNKNOWN")]
        public void KeyWithMissingParametersABadPatternOrAnUnknownKeyIsFlagged(string key, string[] args, string expected)
        {
            Assert.Equal(expected, Texts().GetStringCheck(key, args));
        }

        private static ResourceManager Texts()
        {
            var stream = new MemoryStream();
            var writer = new ResourceWriter(stream);
            writer.AddResource("msg_Box", "Box {0} of lot {1}");
            writer.AddResource("msg_Plain", "Plain text");
            writer.AddResource("msg_Bad", "Bad {0} {x}");
            writer.Generate();
            stream.Position = 0;
            // The generated resources are read back from the start of the stream and wrapped so
            // lookups go straight to this set.
            return new SetManager(new ResourceSet(stream));
        }

        private sealed class SetManager : ResourceManager
        {
            private readonly ResourceSet _Set;

            public SetManager(ResourceSet set)
            {
                _Set = set;
            }

            /// <summary>
            /// Ignores the culture and answers from the one resource set, so no satellite resources
            /// are involved.
            /// </summary>
            public override string GetString(string name, CultureInfo culture)
            {
                return _Set.GetString(name);
            }
        }
    }
}
