/*
 * Outlines text by adding eight offset copies of its vertices in the effect colour: four diagonal
 * and four straight. ModifyMesh rebuilds the whole mesh each time it runs, reusing m_Verts to
 * avoid allocating a new list. The required Text component's shader decides whether the outline
 * copies get their uv1 reset.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Adds an outline to a UI Text element.  This fixes some of the issues of the standard Unity Outline component
/// </summary>
[AddComponentMenu("UI/ToJ Effects/Better Outline", 0)]
[RequireComponent(typeof(UnityEngine.UI.Text))]
public class BetterOutline : Shadow
{
    protected BetterOutline()
    { }

    //We redo the entirety of the outline code here
    //There's a known issue with the standard Unity Shadow where it gets measured
    //as a single element on multiline strings. [for fonts such as "Fancy Text"]
    private List<UIVertex> m_Verts = new List<UIVertex>();
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
            return;

        vh.GetUIVertexStream(m_Verts);

        // Keeps the text's own vertex count N, so later steps can tell outline vertices from text
        // vertices.
        var verticesCount = m_Verts.Count;

        int start = 0;
        int end = 0;
        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                // Only the four corner cases pass. 0.707 is about 1/√2, so a diagonal copy sits
                // about effectDistance from the text rather than √2 times that.
                if (x != 0 && y != 0)
                {
                    // Each call shifts the vertices from start onward and appends unshifted
                    // copies, so the next pass offsets the newest copy. N vertices grow to 9N,
                    // with the text itself in the last N, drawn on top.
                    start = end;
                    end = m_Verts.Count;
                    ApplyShadowZeroAlloc(m_Verts, effectColor, start, m_Verts.Count, x * effectDistance.x * 0.707f, y * effectDistance.y * 0.707f);
                }
            }
        }

        start = end;
        end = m_Verts.Count;
        ApplyShadowZeroAlloc(m_Verts, effectColor, start, m_Verts.Count, -effectDistance.x, 0);

        start = end;
        end = m_Verts.Count;
        ApplyShadowZeroAlloc(m_Verts, effectColor, start, m_Verts.Count, effectDistance.x, 0);

        start = end;
        end = m_Verts.Count;
        ApplyShadowZeroAlloc(m_Verts, effectColor, start, m_Verts.Count, 0, -effectDistance.y);

        start = end;
        end = m_Verts.Count;
        ApplyShadowZeroAlloc(m_Verts, effectColor, start, m_Verts.Count, 0, effectDistance.y);

        if(GetComponent<Text>().material.shader == Shader.Find("Text Effects/Fancy Text")){
            //Fixes other known issue of Fancy Text applying the outline color wonky because of the bend parameter
            for(int i=0; i<m_Verts.Count-verticesCount; i++){
                UIVertex v = m_Verts[i];
                v.uv1 = new Vector2(0,0);
                m_Verts[i] = v;
            }
        }

        vh.Clear();
        vh.AddUIVertexTriangleStream(m_Verts);
    }
}
