using System.Linq;
using UnityEngine;
using Xunit;

namespace ObneRex.Tests
{
    /// <summary>The blank placeholders in Resources/: the runner's bone tree and the sounds.</summary>
    public class VarlikTestleri
    {
        [Fact]
        public void KosucuYerTutucudanKurulur()
        {
            Oyun.Baslat();
            var p = PlayerController.I;
            var rig = p.Rig;
            Assert.NotNull(rig);
            Assert.True(rig.Kalca && rig.Govde && rig.Kafa && rig.ElNoktasi);
            Assert.True(rig.Kalca.IsChildOf(p.transform));
            // The head stands at about 1.7 m above the runner's feet, the hips at about 0.95 m.
            Assert.InRange(rig.Kafa.position.y - p.transform.position.y, 1.55f, 1.8f);
            Assert.InRange(rig.Kalca.position.y - p.transform.position.y, 0.8f, 1.1f);
            // Every bone collider, on the bones under the runner, and the ragdoll off.
            Assert.True(rig.Carpismalar.Count >= 10);
            Assert.All(rig.Carpismalar, c => Assert.True(c.transform.IsChildOf(p.transform)));
            Assert.False(rig.Ragdoll);
            Assert.True(rig.GovdeRb.isKinematic);
        }

        [Fact]
        public void HerSesBirKlipBulur()
        {
            Oyun.Bos();
            string[] adlar = { "al", "boing", "buz", "darbe", "dusur", "dusus", "kalkan", "kay", "muz", "patlama",
                "saplak", "seviye", "sisir", "ters", "tik", "whoosh", "win", "zipla", "bip", "bipSon", "kalp" };
            Assert.All(adlar, ad => Assert.True(Ses.Klip(ad)?.length > 0f, ad));
        }
    }
}
