/*
 * Builds a flat panel mesh with beveled edges, both at runtime and in the editor, then fits the
 * required BoxCollider to it. CreateMesh lays out a 6x6 grid with its four corners removed, giving
 * 32 vertices. Each bevel coordinate is repeated, so faces that share a position still keep
 * separate vertices. Hand-written indices then join these vertices into 14 triangles.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(BoxCollider))]
public class BeveledCube : MonoBehaviour
{
    [Range( 0, 0.3f )] public float bevel = 0.1f;
    public float width = 1.0f;
    public float height = 1.0f;
    public float depth = 0.05f;
    public bool collider = true;

    private void Start()
    {
        CreateMesh();
    }

    /// <summary>
    /// Each call makes a new Mesh and hands it to the MeshFilter; Start is the only caller, so
    /// inspector changes take effect on the next Start.
    /// </summary>
    private void CreateMesh()
    {
        Mesh mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;

        List<Vector3> meshVertices = new List<Vector3>();

        // Column x and row y map to positions 0, bevel, bevel, size-bevel, size-bevel and size.
        // The skipped points are (0,0), (5,5), (5,0) and (0,5). Vertices are numbered row by row:
        // row 0 holds indices 0-3, rows 1-4 hold six each (4-27), and row 5 holds 28-31.
        for(int y = 0; y < 6; y++)
        {
            for(int x = 0; x < 6; x++)
            {
                if ((x + y) == 0 || (x + y) == 10 || ((x == 5 && y == 0) || (x == 0 && y == 5))) {
                    continue;
                }

                float xPos = 0;
                float yPos = 0;

                if (x == 0)
                    xPos = 0;
                if (x == 1)
                    xPos = bevel;
                if (x == 2)
                    xPos = bevel;
                if (x == 3)
                    xPos = width - bevel;
                if (x == 4)
                    xPos = width - bevel;
                if (x == 5)
                    xPos = width;

                if (y == 0)
                    yPos = 0;
                if (y == 1)
                    yPos = bevel;
                if (y == 2)
                    yPos = bevel;
                if (y == 3)
                    yPos = height - bevel;
                if (y == 4)
                    yPos = height - bevel;
                if (y == 5)
                    yPos = height;

                // The outer ring stays at z 0 and the inner points sit at -depth, so the bevels
                // slope from the rim to a face raised toward -z.
                float zPos = (y == 0 || y == 5 || x == 0 || x == 5) ? 0 : -depth;

                Vector3 vertex = new Vector3(xPos, yPos, zPos);
                meshVertices.Add(vertex);

            }
        }

        mesh.vertices = meshVertices.ToArray();

        //setting UVS
        Vector2[] uvs = new Vector2[mesh.vertices.Length];

        for(int i = 0; i < uvs.Length; i++)
        {
            uvs[i] = Vector2.zero;
        }

        // Indices 12, 13, 18 and 19 are the inner face corners (rows 2-3, columns 2-3); they get
        // their own x,y as UVs while every bevel vertex keeps zero.
        uvs[12] = new Vector2(bevel, bevel);
        uvs[13] = new Vector2(width - bevel, bevel);
        uvs[18] = new Vector2(bevel, height - bevel);
        uvs[19] = new Vector2(width - bevel, height - bevel);

        mesh.uv = uvs;

        // The triangles are four corner triangles (e.g. 0,4,5), four bevel strips of two triangles
        // each (e.g. 1,6,2 and 6,7,2), and the inner face 12,18,13 with 18,19,13.
        int[] triangles = new int[]
        {
            0, 4, 5, 1, 6, 2, 6, 7, 2,
            3, 8, 9, 10, 16, 11, 16, 17, 11,
            12, 18, 13, 18, 19, 13, 14, 20, 15,
            20, 21, 15, 22, 28, 23, 24, 29, 25,
            29, 30, 25, 26, 31, 27,
        };

        mesh.triangles = triangles;

        mesh.RecalculateBounds();
        mesh.RecalculateNormals();

        BoxCollider bc = GetComponent<BoxCollider>();
        bc.center = mesh.bounds.center;
        // Collider depth is fixed at 1 whatever the mesh depth; with width 1, height 1 and depth
        // 0.05, the box is centered at (0.5, 0.5, -0.025) with size (1, 1, 1).
        bc.size = new Vector3(mesh.bounds.size.x, mesh.bounds.size.y, 1);
        bc.enabled = collider;
    }
}
