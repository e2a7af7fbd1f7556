/*
 * Checks that a customer card model round-trips through Json.NET: null members are left out of the
 * JSON, and reading it back serialises identically.
 */
using NetOpenX.Rest.Client.Model.NetOpenX;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace fenmeLia.Tests
{
    public class RestModelTests
    {
        [Fact]
        public void CustomerCardSerialisesWithoutNullMembersAndReadsBack()
        {
            var card = new ARPsPrimInfo { Meta = new Meta(), CARI_KOD = "120.01.001", CARI_ISIM = "Deniz Gıda", Sube_Kodu = 0 };

            var json = JsonConvert.SerializeObject(card);
            var back = JsonConvert.DeserializeObject<ARPsPrimInfo>(json);

            // Only the four set members appear, Sube_Kodu included despite being 0, in the model's
            // order rather than the initializer's.
            Assert.Equal(new[] { "Meta", "Sube_Kodu", "CARI_KOD", "CARI_ISIM" }, new System.Collections.Generic.List<string>(System.Linq.Enumerable.Select(JObject.Parse(json).Properties(), p => p.Name)));
            Assert.Equal(json, JsonConvert.SerializeObject(back));
        }
    }
}
