using System.Drawing;
using Assembly_CSharp;
using Newtonsoft.Json;
using Xunit;

namespace Loader360.Tests
{
    /// <summary>
    /// The rules the windows and the headset work rest on, without the stand-ins.
    /// </summary>
    public class RuleTests
    {
        private static bool Less(string a, string b) => new VersionNumber(a) < new VersionNumber(b);

        private static VersionNumber V(string number) => new VersionNumber(number);

        [Fact]
        public void VersionNumber_ComparesPartByPart()
        {
            Assert.False(Less("2.0", "1.5"));
            Assert.True(Less("1.5", "2.0"));
            // Parts compare as numbers, not as text, so 2 sorts below 10.
            Assert.True(Less("1.2", "1.10"));
            Assert.False(Less("1.2", "1.2"));
            Assert.True(Less("3.9.1", "4.0"));
            Assert.True(Less("", "1.2"));
            // A missing part counts as zero, so the third part (0 against 1) decides.
            Assert.True(Less("1", "1.0.1"));

            Assert.True(V("2.0") > V("1.5"));
            Assert.False(V("1.5") > V("2.0"));
            Assert.True(V("1.5") <= V("2.0"));
            Assert.False(V("2.0") <= V("1.5"));
            Assert.True(V("2.0") >= V("1.5"));
            Assert.False(V("1.5") >= V("2.0"));

            // Equality also pads with zeros and holds both ways: 1.2 and 1.2.0 are equal.
            Assert.True(V("1.2").Equals(V("1.2.0")) && V("1.2.0").Equals(V("1.2")));
            Assert.False(V("1.2").Equals(V("1.2.5")) || V("1.2.5").Equals(V("1.2")));
        }

        [Fact]
        public void SerializableColor_GivesBackTheColourItStores()
        {
            SerializableColor stored = Color.Red;
            // ARGB is compared because Color equality also weighs the name, and a colour rebuilt
            // from its values no longer carries it.
            Assert.Equal(Color.Red.ToArgb(), ((Color)stored).ToArgb());
        }

        [Fact]
        public void Order_CountsOnlyHeadsetLines_AndSubtractsWhatParcelsHold()
        {
            // Pacific and Pico_G2_4K get packages here. CABLE gets none.
            Config.SetPackage("Pacific", "/packages/p.apk", "1.2", false);
            Config.SetPackage("Pico_G2_4K", "/packages/q.apk", "1.2", false);
            dynamic data = JsonConvert.DeserializeObject(@"{ id: 7, uniqueId: 'o-7', orderlines: [
                { uniqueId: 'l1', productUniqueId: 'p-pacific', productReference: 'Pacific', quantity: 3 },
                { uniqueId: 'l2', productUniqueId: 'p-pico', productReference: 'Pico_G2_4K', quantity: 2 },
                { uniqueId: 'l3', productUniqueId: 'p-cable', productReference: 'CABLE', quantity: 1 },
                { uniqueId: 'l4', productUniqueId: 'p-pacific', productReference: 'Pacific', quantity: 1 } ],
                headsets: [ { serial: 'S1', type: 'Pacific' } ],
                parcels: [ { uniqueId: 'c1', statusValue: 'shipped', deliveryLines: [ { orderlineUniqueId: 'l1', quantity: 3 }, { orderlineUniqueId: 'l3', quantity: 1 } ] } ] }");

            M360Prep order = new M360Prep(data);

            // 6 = 3 + 2 + 1 from lines l1, l2 and l4. The CABLE line is left out.
            Assert.Equal(6, order.nb_max_devices);
            // 4 = 3 (l1) + 1 (l4).
            Assert.Equal(4, order.total_devices_type["Pacific"]);
            // Only S1 is listed, so one Pacific counts as done.
            Assert.Equal(1, order.done_devices_type["Pacific"]);
            Assert.True(order.devices[0].is_linked);
            Assert.Equal(2, order.parcels[0].status);
            // The parcel packed line l1: the other line of the same product keeps its quantity.
            Assert.Equal(new[] { 0, 2, 0, 1 }, order.products.ConvertAll(p => p.quantityLeft).ToArray());
            // 3 = 0 + 2 + 0 + 1, summed over every line.
            Assert.Equal(3, order.quantitiesLeft);
        }

        [Fact]
        public void Descriptor_IsForcedOntoTheHeadset_WhenItsDateOrGroupsChange()
        {
            const string video = "{ id: 4, name: 'Atelier &amp; outils', lastUpdated: '2026-02-20T16:45:05', hash: 'h', fileSize: 9, links: { thumbnail: 't', video: 'v', subtitles: { fr: 's' } }, groups: [ { id: 1, displayOrder: 2 } ] }";
            MTVideoDescriptor loaded = Load(video);
            // HTML entities in the name are decoded.
            Assert.Equal("Atelier & outils", loaded.name);
            // A date without an offset is read back as UTC, with +00:00.
            Assert.Equal("2026-02-20T16:45:05+00:00", loaded.lastUpdated);

            Assert.False(Load(video).ShouldForceCopy(loaded));
            Assert.True(Load(video).ShouldForceCopy(null));
            // A change of one second in lastUpdated is enough to force the copy.
            Assert.True(Load(video.Replace("16:45:05", "16:45:06")).ShouldForceCopy(loaded));
            // A group's displayOrder counts as well, even when the date is unchanged.
            Assert.True(Load(video.Replace("displayOrder: 2", "displayOrder: 3")).ShouldForceCopy(loaded));
        }

        private static MTVideoDescriptor Load(string json)
        {
            MTVideoDescriptor descriptor = new MTVideoDescriptor();
            descriptor.LoadJson(JsonConvert.DeserializeObject(json));
            return descriptor;
        }
    }
}
