/*
 * A UI Graphic that rebuilds its mesh as four vertices in the graphic's colour at its rectangle's
 * corners, from the local origin to (width, height).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Runtime.CompilerServices;

public class UILinerRenderer : Graphic
{
    public List<Vector2> points;
    public float thicknes;
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Cleared on each rebuild so every pass starts from an empty mesh.
        vh.Clear();
        float width = rectTransform.rect.width;
        float height = rectTransform.rect.height;
        UIVertex vertex = UIVertex.simpleVert;
        vertex.color = color;
        // Added in the order origin, (0, height), (width, height), (width, 0), which gives them
        // indices 0 to 3.
        vertex.position = new Vector3(0, 0);
        vh.AddVert(vertex);
        vertex.position = new Vector3(0, height);
        vh.AddVert(vertex);
        vertex.position = new Vector3(width, height);
        vh.AddVert(vertex);
        vertex.position = new Vector3(width, 0);
        vh.AddVert(vertex);
        vh.AddTriangle(0, 1, 2);
        vh.AddTriangle(2, 3, 0);
    }
}
