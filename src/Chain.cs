/*
 * Builds one chain as flat meshes between two points when ChainsGenerator calls Setup. Setup
 * orders the ends by x and derives four top and four side vertices. It then fills three meshes in
 * turn: a disabled collider on this object, a collider on a child named Physic, and a textured
 * render mesh, and finally places stick prefabs at both ends. The builders share the mesh,
 * meshFilter and meshCollider fields, so each step works on what the one before left there. The
 * static ChainSearcher events switch only the first collider, on every chain at once.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

public class Chain : MonoBehaviour
{
    private Mesh mesh;
    private MeshFilter meshFilter;
    private MeshCollider meshCollider;
    /// <summary>
    /// Holds on to the root collider after meshCollider is reassigned to the child, so TurnOn and
    /// TurnOff reach the collider made in CreateMesh.
    /// </summary>
    private MeshCollider myCollider;
    private MeshRenderer meshRenderer;
    private GameObject renderObject;

    private Vector3 leftPoint;
    /// <summary>
    /// Public so ChainsGenerator can cull the chain once this end, the one with the larger x,
    /// passes the camera's left edge.
    /// </summary>
    [HideInInspector] public Vector3 rightPoint;

    private List<Vector3> topPoints = new List<Vector3>();
    private List<Vector3> sidePoints = new List<Vector3>();

    private float offset = 0.9f;

    private GameObject leftStickPref;
    private GameObject rightStickPref;

    private string leftStickPath = "Chain/ChainStickLeft";
    private string rightStickPath = "Chain/ChainStickRight";

    private void Awake()
    { 
        ChainSearcher.OnChainFind += TurnOn;
        ChainSearcher.OnChainLost += TurnOff;

        leftStickPref = (GameObject)Resources.Load(leftStickPath);
        rightStickPref = (GameObject)Resources.Load(rightStickPath);
    }

    private void OnDestroy()
    {
        ChainSearcher.OnChainFind -= TurnOn;
        ChainSearcher.OnChainLost -= TurnOff;
    }

    private void TurnOn()
    {
        if(myCollider != null)
        {
            if(myCollider.enabled == false)
                myCollider.enabled = true;
        }
    }

    private void TurnOff()
    {
        if(myCollider != null)
        {
            if(myCollider.enabled == true)
                myCollider.enabled = false;
        }
    }

    public void Setup(Vector3 start, Vector3 end)
    {
        // The tag lets ChainsGenerator.GetMeshPoint refuse chains as anchor surfaces, even though
        // their GameObject is named MeshPiece.
        transform.tag = "Chain";
        InitializePoints(start, end);
        CalculateTopPoints();
        CalculateSidePoints();

        CreateMesh();
        CreateSecondMesh();
        CreateMeshRenderer();
        CreateSticks();
    }

    private void InitializePoints(Vector3 start, Vector3 end)
    {
        // Sorting by x makes vertex order and rightPoint independent of argument order, and
        // zeroing z keeps both ends in the play plane.
        if (start.x > end.x)
        {
            leftPoint = end;
            rightPoint = start;
        }
        else
        {
            leftPoint = start;
            rightPoint = end;
        }
        leftPoint.z = 0;
        rightPoint.z = 0;
    }

    private void CreateMesh()
    {
        if (mesh != null)
            mesh.Clear();

        meshFilter = gameObject.AddComponent<MeshFilter>();
        meshCollider = gameObject.AddComponent<MeshCollider>();
        myCollider = meshCollider;
        myCollider.enabled = false;

        SortingGroup sortingGroup = gameObject.AddComponent<SortingGroup>();
        sortingGroup.sortingLayerName = "Player";

        DestroyImmediate(meshFilter.sharedMesh);
        meshFilter.sharedMesh = new Mesh();

        mesh = meshFilter.sharedMesh;
        mesh.vertices = topPoints.ToArray();
        mesh.triangles = GetMeshTriangles(topPoints).ToArray();
        
        // AddCollider gives the collider its own copy, so the collision shape stays when the next
        // builder clears the mesh this field still points to.
        AddCollider();

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    private void CreateSecondMesh()
    {
        if (mesh != null)
            mesh.Clear();

        GameObject child = new GameObject("Physic");
        child.transform.SetParent(transform);
        // The child goes on layer 11 and is moved 5 units further along z than its parent, while
        // its collider uses the same top quad.
        child.layer = 11;

        meshFilter = child.AddComponent<MeshFilter>();
        meshCollider = child.AddComponent<MeshCollider>();
        DestroyImmediate(meshFilter.sharedMesh);
        meshFilter.sharedMesh = new Mesh();

        mesh = meshFilter.sharedMesh;
        mesh.vertices = topPoints.ToArray();
        mesh.triangles = GetMeshTriangles(topPoints).ToArray();

        AddCollider();

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        Vector3 pos = child.transform.position;
        pos.z += 5.0f;
        child.transform.position = pos;
    }

    private void CreateMeshRenderer()
    {
        if (mesh != null)
            mesh.Clear();

        renderObject = new GameObject("MeshRenderer");
        renderObject.transform.parent = transform;
        meshFilter = renderObject.AddComponent<MeshFilter>();
        meshRenderer = renderObject.AddComponent<MeshRenderer>();
        // Reads the static material, so ChainsGenerator.Awake must run before any Setup.
        meshRenderer.material = ChainsGenerator.chainMaterial;

        DestroyImmediate(meshFilter.sharedMesh);
        meshFilter.sharedMesh = new Mesh();

        mesh = meshFilter.sharedMesh;
        mesh.vertices = sidePoints.ToArray();
        mesh.triangles = GetMeshTriangles(sidePoints).ToArray();

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        // UVs are set after the vertices because Unity needs one UV per existing vertex, and GetUV
        // returns an array with the same count.
        mesh.uv = GetUV(sidePoints);
    }

    private void CreateSticks()
    {
        Transform stick;
        stick = Instantiate(leftStickPref, transform).transform;
        stick.position = leftPoint;

        stick = Instantiate(rightStickPref, transform).transform;
        stick.position = rightPoint;
    }

    private void CalculateTopPoints()
    {
        topPoints.Clear();
        
        Vector3 newPoint = leftPoint;
        newPoint.z = -offset;
        topPoints.Add(newPoint);
        newPoint.z = offset;
        topPoints.Add(newPoint);

        newPoint = rightPoint;
        newPoint.z = -offset;
        topPoints.Add(newPoint);
        newPoint.z = offset;
        topPoints.Add(newPoint);
    }

    private void CalculateSidePoints()
    {
        sidePoints.Clear();

        // Side vertices form an upright strip at z = offset in the order left-bottom, left-top,
        // right-bottom, right-top; with thickness 0.5 each end spans y ± 0.25.
        Vector3 curPoint = leftPoint;
        curPoint.z = offset;
        curPoint.y -= ChainsGenerator.thickness / 2;
        sidePoints.Add(curPoint);
        curPoint.y = leftPoint.y + ChainsGenerator.thickness / 2;
        sidePoints.Add(curPoint);

        curPoint = rightPoint;
        curPoint.z = offset;
        curPoint.y -= ChainsGenerator.thickness / 2;
        sidePoints.Add(curPoint);
        curPoint.y = rightPoint.y + ChainsGenerator.thickness / 2;
        sidePoints.Add(curPoint);
    }

    private List<int> GetMeshTriangles(List<Vector3> planeVertices)
    {
        List<int> triangles = new List<int>();
        // Vertices come in pairs across the strip, and each pair together with the next makes a
        // quad of two triangles. For four vertices, i = 0 adds 0,1,3 and 3,2,0, and i = 2 stops
        // because 5 > 4, so one quad results.
        for (int i = 0; i < planeVertices.Count; i += 2)
        {
            if (i + 3 > planeVertices.Count)
                break;

            triangles.Add(i);
            triangles.Add(i + 1);
            triangles.Add(i + 3);
            triangles.Add(i + 3);
            triangles.Add(i + 2);
            triangles.Add(i);
        }

        return triangles;
    }

    public void AddCollider()
    {
        // Uses whichever mesh and meshCollider the calling builder assigned last, so it must run
        // after both are set.
        Mesh newMesh = new Mesh();
        newMesh.vertices = mesh.vertices;
        newMesh.triangles = mesh.triangles;

        meshCollider.sharedMesh = newMesh;
        meshCollider.smoothSphereCollisions = true;
    }

    private Vector2[] GetUV(List<Vector3> vertices)
    {
        Vector2[] UVs = new Vector2[vertices.Count];

        float materialHeight = ChainsGenerator.chainMaterial.mainTexture.height;
        float materialWidth = ChainsGenerator.chainMaterial.mainTexture.width;

        // The u scale grows with chain length: a texture 256 wide and a 30-unit chain give
        // horiLength 10 and materialWidth 25.6, so x = 51.2 maps to u = 2.
        float horiLength = Vector3.Distance(leftPoint, rightPoint) / 3f; // wrapped around verticly every 3 (Allows for seemless texture)
        float vertLength = 1;

        materialHeight /= vertLength;
        materialWidth /= horiLength;

        for (int i = 0; i < vertices.Count; i++)
        {
            Vector3 currentPoint = vertices[i];

            float YVal = currentPoint.y / materialHeight;
            float XVal = currentPoint.x / materialWidth;

            // v depends only on index parity: even (bottom) vertices get -thickness/2, e.g. -0.25,
            // and odd (top) vertices get 1.
            if (i % 2 == 0)
                YVal = -ChainsGenerator.thickness / 2;
            else
                YVal = 1;
            UVs.SetValue(new Vector2(XVal, YVal), i);
        }
        return UVs;
    }
}
