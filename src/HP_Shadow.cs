using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Mesh effect that recolours every vertex of the graphic and moves it 15 units down, turning the
/// graphic into its own shadow.
/// </summary>
public class HP_Shadow : BaseMeshEffect
{
    [SerializeField]
    private Color m_EffectColor = new Color(0f, 0f, 0f, 0.39f);

    protected HP_Shadow()
    {
    }

    public override void ModifyMesh(VertexHelper helper)
    {
        // Check if this GameObject is still active during the ModifyMesh() call.
        if (!IsActive())
            return;

        // Get the number of verticies that the UI component holds.
        int currentVertCount = helper.currentVertCount;

        // If there aren't any verticies, exit from the ModifyMesh() function.
        if (currentVertCount == 0)
            return;

        // Allocate a new list and copies the current verticies into it.
        List<UIVertex> stream = new List<UIVertex>();
        helper.GetUIVertexStream(stream);

        // Get the max and min 'y' values of the UI component.
        float bottomY, topY;
        // The top and bottom values are collected but the loop below does not use them.
        bottomY = topY = stream[0].position.y;
        for (int i = 1; i < stream.Count; ++i)
        {
            float y = stream[i].position.y;
            if (y > topY) { topY = y; }
            else if (y < bottomY) { bottomY = y; }
        }

        // Color applied to every vertex of the shadow.
        Color32 vColor = m_EffectColor;

        // Vertex reused while walking through 'helper.currentVertCount'.
        UIVertex vertex = new UIVertex();

        // Works through the helper's vertices by index rather than the copied stream, so the
        // changes are written straight back to the mesh.
        for (int i = 0; i < currentVertCount; ++i)
        {
            helper.PopulateUIVertex(ref vertex, i);
            vertex.color = vColor;

            var pos = vertex.position;

            // Fixed shift of 15 local units downward, whatever the size of the graphic.
            pos.y -= 15;
            vertex.position = pos;

            helper.SetUIVertex(vertex, i);
        }
    }
}
