/*
 * Multiplies each UI vertex color, channel by channel, with ust or alt; Ayarla changes both colors
 * and marks the graphic's vertices dirty so ModifyMesh runs again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObneRex
{
    // Dikey iki renkli gradyan; köşe renkleriyle çarpılır.
    public class Gradyan : BaseMeshEffect
    {
        public Color ust = Color.white, alt = new Color(0.8f, 0.8f, 0.8f);

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var k = new UIVertex();
            for (int i = 0, n = vh.currentVertCount; i < n; i++)
            {
                vh.PopulateUIVertex(ref k, i);
                // Position within a four-vertex group: vertex 6 gives s = 2, so it takes alt.
                int s = i % 4;
                var r = s == 0 || s == 1 ? ust : alt;   // üst iki, alt iki köşe
                Color c = k.color;
                k.color = new Color(r.r * c.r, r.g * c.g, r.b * c.b, r.a * c.a);
                vh.SetUIVertex(k, i);
            }
        }

        public void Ayarla(Color u, Color a)
        {
            ust = u; alt = a;
            if (graphic) graphic.SetVerticesDirty();
        }
    }
}
