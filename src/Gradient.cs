/*
 * Recolors a UI graphic's mesh as a vertical blend: ModifyMesh finds the lowest and highest vertex
 * Y in the vertex stream, then sets each vertex color by its height within that span.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
	public Color32 topColor = Color.white;
	public Color32 bottomColor = Color.black;

	public override void ModifyMesh(VertexHelper helper) {
		if (!IsActive() || helper.currentVertCount == 0) {
			return;
		}

		List<UIVertex> vertices = new List<UIVertex>();
		helper.GetUIVertexStream(vertices);

		var bottomY = vertices[0].position.y;
		var topY = vertices[0].position.y;

		for (int i = 1; i < vertices.Count; i++) {
			var y = vertices[i].position.y;
			if (y > topY) {
				topY = y;
			} else if (y < bottomY) {
				bottomY = y;
			}
		}

		var height = topY - bottomY;
		UIVertex tempVertex = new UIVertex();
		for (int i = 0; i < helper.currentVertCount; i++) {
			helper.PopulateUIVertex(ref tempVertex, i);
			// With bottomY 0 and topY 100, a vertex at y 25 gets the color a quarter of the way
			// from bottomColor to topColor.
			tempVertex.color = Color32.Lerp(bottomColor, topColor, (tempVertex.position.y - bottomY) / height);
			helper.SetUIVertex(tempVertex, i);
		}
	}

}
