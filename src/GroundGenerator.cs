/*
 * Builds a randomised terrain mesh over a grid of cells, with heights from layered Perlin noise
 * and vertex colours chosen by height band. GenerateMesh walks the grid and calls VertAt for each
 * cell corner. VertAt jitters the corner sideways and asks HeightAt for its height. GenerateMesh
 * then flattens water, steepens rock, colours every vertex and hands the mesh to the filter and
 * collider. RandomPointOnSurface and RandomVertex read the kept vertex array v, so they need
 * GenerateMesh to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshCollider))]
public class GroundGenerator : MonoBehaviour
{
    public int gridX = 10;
    public int gridZ = 10;
    /// <summary>
    /// Only x and z are read, as cell width and depth in local units; y is unused here.
    /// </summary>
    public Vector3 gridSize = new Vector3(10, 10, 10);
    /// <summary>
    /// Each entry is one noise layer: x is its height amplitude and y its sampling frequency, as
    /// read in HeightAt.
    /// </summary>
    public Vector2[] perlins;
    public Color groundColor = Color.green;
    public Color waterColor = Color.cyan;
    public Color rockColor = Color.gray;
    public Color iceColor = Color.white;
    public float wobblePerlinScale;

    /// <summary>
    /// Height bands used by the loop in GenerateMesh: below groundHeight becomes flat water, above
    /// rockHeight is steepened, and at or above iceHeight is coloured ice.
    /// </summary>
    public float groundHeight = 200;
    public float rockHeight = 400;
    public float iceHeight = 1000;
    public bool dirty = true;

    MeshFilter meshFilter;
    MeshCollider meshCollider;
    Mesh mesh;
    public Vector3[] v;
    int[] t;
    Vector3[] n;
    Vector2[] uv;
    Color[] c;

    int triangleCount;
    int vertexCount;
    RaycastHit raycastHit;

    public static Dictionary<Vector3, float> heightMap = new Dictionary<Vector3, float>();

    /// <summary>
    /// Index into a grid of shared corners with gridX + 1 per row, e.g. x 2, z 1 with gridX 10
    /// gives 13; the arrays GenerateMesh fills instead hold six separate vertices per cell.
    /// </summary>
    public int VertIndex(int x, int z)
    {
        return z * (gridX + 1) + x;
    }

    /// <summary>
    /// Triangles are three consecutive entries of v, because GenerateMesh indexes its vertices in
    /// order.
    /// </summary>
    public PositionRotation RandomPointOnSurface()
    {
        int plane_index = Random.Range(0, triangleCount);
        Vector3 bary = new Vector3(Random.value, Random.value, Random.value);
        // Dividing by the sum makes the three weights add to 1, so the blended point stays inside
        // the triangle.
        bary /= bary.x + bary.y + bary.z;

        Vector3 a0 = v[plane_index * 3];
        Vector3 a1 = v[plane_index * 3 + 1];
        Vector3 a2 = v[plane_index * 3 + 2];

        Vector3 pos = a0 * bary.x + a1 * bary.y + a2 * bary.z;
        // Only the position is added, so any rotation or scale of this object is ignored here.
        pos += transform.position;

        Vector3 u = a1 - a0;
        Vector3 w = a2 - a0;

        // The normal comes from the triangle's edges in local orientation rather than from the
        // stored normals.
        Vector3 n = Vector3.Cross(u, w).normalized;

        PositionRotation pr;
        pr.position = pos;
        pr.normal = n;
        return pr;
    }

    public Vector3 RandomVertex()
    {
        // Unlike RandomPointOnSurface, TransformPoint applies rotation and scale as well as
        // position.
        return transform.TransformPoint(v[Random.Range(0, v.Length)]);
    }

    void Awake()
    {
    }

    [ContextMenu("Generate Mesh")]
    public void GenerateMesh()
    {
        meshFilter = GetComponent<MeshFilter>();
        meshCollider = GetComponent<MeshCollider>();
        
        Vector3 origin = transform.position;

        // The arrays are sized from gridX and gridZ only while mesh is null, which is on the first
        // call; later calls reuse them. A 10 by 10 grid gives 200 triangles and 600 vertices.
        if(mesh == null)
        {
            mesh = new Mesh();

            triangleCount = gridX * gridZ * 2;
            vertexCount = triangleCount * 3;

            v = new Vector3[vertexCount];
            n = new Vector3[vertexCount];
            uv = new Vector2[vertexCount];
            c = new Color[vertexCount];
            t = new int[vertexCount];
        }

        // construct grid.
        int j = 0;
        for (int z = 0; z < gridZ; z++)
        {
            for (int x = 0; x < gridX; x++)
            {
                // Each cell is split along one of its two diagonals at random, and both splits
                // list their corners in the same winding, so every triangle faces up.
                if (Random.value < 0.5f)
                {
                    // 0 1
                    // 2 5
                    // 3 4
                    v[j] = VertAt(x, z, origin);
                    uv[j] = UVAt(x, z);
                    // Vertices are not shared, so the index list is simply 0, 1, 2, and so on, and
                    // neighbouring triangles can take different colour tints at the same corner.
                    t[j] = j;
                    j++;

                    v[j] = VertAt(x, z + 1, origin);
                    uv[j] = UVAt(x, z + 1);
                    t[j] = j;
                    j++;

                    v[j] = VertAt(x + 1, z + 1, origin);
                    uv[j] = UVAt(x + 1, z + 1);
                    t[j] = j;
                    j++;

                    // 3 4
                    // 2 5
                    // 0 1
                    v[j] = VertAt(x + 1, z + 1, origin);
                    uv[j] = UVAt(x + 1, z + 1);
                    t[j] = j;
                    j++;

                    v[j] = VertAt(x + 1, z, origin);
                    uv[j] = UVAt(x + 1, z);
                    t[j] = j;
                    j++;

                    v[j] = VertAt(x, z, origin);
                    uv[j] = UVAt(x, z);
                    t[j] = j;
                    j++;
                }
                else
                {
                    // 0 1
                    // 2 3
                    // 4 5
                    v[j] = VertAt(x, z, origin);
                    uv[j] = UVAt(x, z);
                    t[j] = j;
                    j++;

                    v[j] = VertAt(x, z + 1, origin);
                    uv[j] = UVAt(x, z + 1);
                    t[j] = j;
                    j++;

                    v[j] = VertAt(x + 1, z, origin);
                    uv[j] = UVAt(x + 1, z);
                    t[j] = j;
                    j++;

                    // 2 3
                    // 4 5
                    // 0 1
                    v[j] = VertAt(x + 1, z, origin);
                    uv[j] = UVAt(x + 1, z);
                    t[j] = j;
                    j++;

                    v[j] = VertAt(x, z + 1, origin);
                    uv[j] = UVAt(x, z + 1);
                    t[j] = j;
                    j++;

                    v[j] = VertAt(x + 1, z + 1, origin);
                    uv[j] = UVAt(x + 1, z + 1);
                    t[j] = j;
                    j++;
                }
            }
        }

        // mountain effect.
        for (int i = 0; i < vertexCount; i++)
        {
            // Placeholder only; RecalculateNormals below replaces it.
            n[i] = Vector3.up;
            Vector3 vp = v[i];
            // Low points are raised to groundHeight, which forms flat water.
            if (vp.y < groundHeight)
            {
                vp.y = groundHeight;
                c[i] = waterColor;
            }
            else if (vp.y < rockHeight)
            {
                c[i] = groundColor;
            }
            else
            {
                c[i] = rockColor;
                // Height above rockHeight is tripled. With rockHeight 400, a raw 500 becomes 700,
                // and a raw 600 becomes 1000, which reaches the default iceHeight.
                float diff = vp.y - rockHeight;
                vp.y = rockHeight + diff * 3;
            }

            // This runs after the rock stretch, so the steepened height decides the ice band.
            if (vp.y >= iceHeight)
            {
                c[i] = iceColor;
            }
            // Blends each colour up to 20% toward white for variation.
            c[i] = Color.Lerp(c[i], Color.white, Random.value * 0.2f);

            v[i] = vp;
        }

        mesh.vertices = v;
        mesh.triangles = t;
        mesh.normals = n;
        mesh.uv = uv;
        mesh.colors = c;
        mesh.RecalculateBounds();
        // With unshared vertices, each triangle gets its own facing normal.
        mesh.RecalculateNormals();

        // Copies the recalculated normals back into n.
        n = mesh.normals;

        meshFilter.mesh = mesh;
        meshCollider.sharedMesh = mesh;
        
        // This runs after the mesh is on the filter and collider, so a SurfacePopulator on this
        // object sees the new shape.
        SurfacePopulator sp = GetComponent<SurfacePopulator>();
        if (sp != null)
        {
            sp.Generate();
        }
    }

    Vector2 UVAt(int x, int z)
    {
        // Maps corner indices to 0..1 across the whole grid.
        return new Vector2((float)x / gridX, (float)z / gridZ);
    }

    Vector3 VertAt(int x, int z, Vector3 origin)
    {
        // The corner stays in local space. Origin only shifts where the noise is sampled, so the
        // same world position always gets the same offset and height.
        Vector3 p = new Vector3(x * gridSize.x, 0, z * gridSize.z);
        Vector2 perlin = new Vector2(
            10000 + (p.x + origin.x) * wobblePerlinScale,
            20000 + (p.z + origin.z) * wobblePerlinScale
            );
        float a = Mathf.PerlinNoise(perlin.x, perlin.y);

        // The noise value picks an angle, and the corner moves a third of a cell in that
        // direction; nearby corners get similar angles, which breaks up the regular grid smoothly.
        p.x += Mathf.Cos(a * Mathf.PI * 2) * 0.333f * gridSize.x;
        p.z += Mathf.Sin(a * Mathf.PI * 2) * 0.333f * gridSize.z;

        p.y = HeightAt(p + origin);
        return p;
    }

    /// <summary>
    /// Each perlins entry adds its amplitude times the square of its noise sample, e.g. amplitude
    /// 300 with noise 0.5 adds 75. Squaring pushes low noise further down. The incoming y is
    /// ignored.
    /// </summary>
    public float HeightAt(Vector3 pos)
    {
        // get the height at a given point occording to the perlin functions.
        pos.x *= 1.5f; // make additional stretch
        // WorldPopulator.randomSeed shifts the sampling point, so a different seed gives different
        // terrain.
        pos.x += 10000 + WorldPopulator.randomSeed;
        pos.z += 10000 + WorldPopulator.randomSeed;
        pos.y = 0.0f; // should just be this anyway
        for (int i = 0; i < perlins.Length; i++)
        {
            float n = Mathf.PerlinNoise(pos.x * perlins[i].y, pos.z * perlins[i].y);
            pos.y += perlins[i].x * n * n;
        }
        return pos.y;
    }

    public float RaycastHeightAt(Vector3 pos)
    {
        Vector3 from = pos + Vector3.up * 2000;
        // Casts straight down from 2000 units above pos and can hit any collider. With no hit, the
        // input height is returned unchanged.
        if(Physics.Raycast(from, Vector3.down, out raycastHit))
        {
            return raycastHit.point.y;
        }
        return pos.y;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
