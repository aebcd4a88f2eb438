// Stand-in for the endless-terrain asset package (TerrainDisplayer and its PrefabManager).
using System.Collections.Generic;
using UnityEngine;

public class PrefabManager
{
    public List<GameObject> Pool = new List<GameObject>();
}

/// <summary>
/// Keeps terrain pieces from its own x up to aheadDistance past the camera's right edge, one piece
/// per MeshRuleController rule, and destroys pieces that fall behindDistance behind the left edge.
/// </summary>
public class TerrainDisplayer : MonoBehaviour
{
    public PrefabManager PrefabManager = new PrefabManager();

    public float aheadDistance = 60f;
    public float step = 4f;
    public float behindDistance = 20f;

    private MeshRuleController meshRules;
    private float nextX;
    private bool firstPiece;
    private int nextPieceFrame;

    private void Awake()
    {
        nextX = transform.position.x;
        firstPiece = true;
    }

    private void Update()
    {
        Camera cam = Camera.main;

        // One piece at a time: MeshAsyncWorker dresses a piece over the next frames.
        if (Time.frameCount >= nextPieceFrame && nextX < cam.ViewportToWorldPoint(Vector3.one).x + aheadDistance)
        {
            nextPieceFrame = Time.frameCount + 4;
            CreatePiece();
        }

        float behind = cam.ViewportToWorldPoint(Vector3.zero).x - behindDistance;
        List<GameObject> pool = PrefabManager.Pool;
        for (int i = pool.Count - 1; i >= 0; i--)
        {
            if (pool[i].GetComponent<MeshCollider>().bounds.max.x < behind)
            {
                Destroy(pool[i]);
                pool.RemoveAt(i);
            }
        }
    }

    private void CreatePiece()
    {
        if (meshRules == null)
            meshRules = FindObjectOfType<MeshRuleController>();

        meshRules.RandomizeNextMesh();
        MeshRuleController.MeshRule rule = MeshRuleController.currentRule;
        float len = MeshRuleController.terrainLenth;

        float gap = 0f;
        if (firstPiece)
            MeshRuleController._meshDistance = MeshRuleController.MeshDistance.Null;
        else
            gap = MeshRuleController.GetRandomDistance();
        firstPiece = false;

        float x0 = nextX + gap;

        // Top edge: a gentle random walk within the rule's heights.
        int segments = Mathf.Max(1, (int)System.MathF.Ceiling(len / step));
        List<Vector3> top = new List<Vector3>();
        float y = Random.Range(rule.minTerrainHeight, rule.maxTerrainHeight);
        float lowest = y;
        for (int i = 0; i <= segments; i++)
        {
            if (i > 0)
                y = Mathf.Clamp(y + Random.Range(-1f, 1f), rule.minTerrainHeight, rule.maxTerrainHeight);
            lowest = Mathf.Min(lowest, y);
            top.Add(new Vector3(x0 + len * i / segments, y, 0f));
        }

        GameObject piece = new GameObject("MeshPiece");
        piece.transform.SetParent(transform);
        piece.AddComponent<MeshFilter>().sharedMesh = BuildSurface(top);
        piece.AddComponent<MeshRenderer>(); // its material defaults to a blank one
        piece.AddComponent<MeshCollider>().sharedMesh = piece.GetComponent<MeshFilter>().sharedMesh;
        PrefabManager.Pool.Add(piece);

        Debug.Log("Terrain piece: " + rule.landscape + " length " + len.ToString("F1") + " gap " + MeshRuleController._meshDistance + " at x " + x0.ToString("F1"));

        List<Vector3> vertices = new List<Vector3>();
        vertices.Add(new Vector3(x0, lowest - 5f, 0f));
        vertices.AddRange(top);
        nextX = x0 + len;

        MeshAsyncWorker.CreateThings(vertices, piece);
    }

    // Quads over z -2..8 between neighbouring top points, wound so the normals point up.
    private Mesh BuildSurface(List<Vector3> top)
    {
        Vector3[] verts = new Vector3[top.Count * 2];
        int[] tris = new int[(top.Count - 1) * 6];
        for (int i = 0; i < top.Count; i++)
        {
            verts[i * 2] = new Vector3(top[i].x, top[i].y, -2f);
            verts[i * 2 + 1] = new Vector3(top[i].x, top[i].y, 8f);
            if (i == 0) continue;

            int a = (i - 1) * 2, t = (i - 1) * 6;
            tris[t] = a; tris[t + 1] = a + 1; tris[t + 2] = a + 2;
            tris[t + 3] = a + 1; tris[t + 4] = a + 3; tris[t + 5] = a + 2;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = verts;
        mesh.triangles = tris;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }
}
