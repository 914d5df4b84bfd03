/*
 * Recolours every vertex of a UI graphic by its height. It finds the highest and lowest vertex,
 * blends firstColor into secondColor by how far down each vertex lies, then rebuilds the mesh from
 * the recoloured triangles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colours a UI text from firstColor at its top to secondColor at its bottom.
/// </summary>
public class GradientColor : BaseMeshEffect {
	public Color 			firstColor 		= Color.white;
	public Color 			secondColor 	= Color.white;
	
	private List <UIVertex> vertices 		= new List <UIVertex>();
	
	public override void ModifyMesh(VertexHelper vh) {
		if(!IsActive()) {
			return;
		}
		vh.GetUIVertexStream(vertices);
		if(vertices.Count == 0) {
			return;
		}
		float top 		= float.MinValue;
		float bottom 	= float.MaxValue;
		foreach(UIVertex v in vertices) {
			top 		= Mathf.Max(top, v.position.y);
			bottom 		= Mathf.Min(bottom, v.position.y);
		}
		for(int i = 0; i < vertices.Count; i++) {
			UIVertex v 	= vertices[i];
			// With top 10 and bottom -10, a vertex at 0 gets t 0.5, the halfway colour. A flat
			// mesh gets t 0, which is firstColor everywhere.
			float t 	= top > bottom ? (top - v.position.y) / (top - bottom) : 0f;
			// This replaces the vertex colour, alpha included, rather than tinting it.
			v.color 	= new Color(Mathf.Lerp(firstColor.r, secondColor.r, t), Mathf.Lerp(firstColor.g, secondColor.g, t),
				Mathf.Lerp(firstColor.b, secondColor.b, t), Mathf.Lerp(firstColor.a, secondColor.a, t));
			vertices[i] = v;
		}
		vh.Clear();
		vh.AddUIVertexTriangleStream(vertices);
	}
}
