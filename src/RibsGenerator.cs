/*
 * Keeps a fixed pool of rib objects that stay inactive until placed. CreateRibs takes the first
 * inactive instance and picks a random x inside the span, shrunk by indent on each side. It drops
 * a ray from 50 units above y0 and, on a MeshPiece hit, puts the object at the hit point with its
 * up axis along the surface normal. A collector loop deactivates instances left far behind the
 * camera, and the restart event deactivates them all.
 */
using UnityEngine;
using System.Collections;

public class RibsGenerator : MonoBehaviour
{
    [SerializeField] private GameObject ribsPref;
    [Space(6)]
    [SerializeField] private float indent = 5f; // отступы при генерации по краям
    [SerializeField] private int poolCount = 2;
    [SerializeField] private float width = 20f;

    private RaycastHit hit;
    private Vector3 ribsPos;

    private Transform[] pool;
    private Camera cam;
    private float left;
    
    private void Awake()
    {
        cam = Camera.main;
        pool = new Transform[poolCount];
        CreatePool();
        Restart.OnRestart += Reset;
    }
    private void OnDestroy()
    {
        Restart.OnRestart -= Reset;
    }

    void OnEnable()
    {
        StartCoroutine(nameof(Collector));
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }


    void CreatePool()
    {
        for (int i = 0; i < poolCount; i++)
        {
            pool[i] = Instantiate(ribsPref, transform).transform;
            pool[i].gameObject.SetActive(false);
        }
    }

    public void CreateRibs(float startX, float endX, float y0)
    {
        Transform ribsObj = GetAvailable();
        // When every pool entry is active the request is dropped.
        if (ribsObj == null) return;

        // With indent 5, a span from 0 to 40 narrows to 5 to 35.
        startX += indent;
        endX -= indent;
        float posX = Random.Range(startX, endX);
        ribsPos = GetMeshPosition(posX, y0);
        if (ribsPos == Vector3.zero) return;

        ribsObj.position = ribsPos;
        // hit is the field GetMeshPosition just filled, so the normal belongs to this placement's
        // ray.
        ribsObj.up = hit.normal;

        ribsObj.gameObject.SetActive(true);
    }

    private Vector3 GetMeshPosition(float x, float y)
    {
        y += 50f; // для того, чтобы сброс потока начинался в воздухе
        Vector3 origin = new Vector3(x, y, 0);

        if (Physics.Raycast(origin, Vector3.down, out hit))
        {
            if (hit.transform.name == "MeshPiece")
            {
                return hit.point;
            }
        }
        return Vector3.zero;
    }

    Transform GetAvailable()
    {
        for (int i = 0; i < poolCount; i++)
        {
            if (pool[i].gameObject.activeInHierarchy == false)
            {
                return pool[i];
            }
        }
        return null;
    }

    private void Reset()
    {
        for (int i = 0; i < poolCount; i++)
        {
            pool[i].gameObject.SetActive(false);
        }
    }

    IEnumerator Collector()
    {
        while (true)
        {
            // The int overload of Random.Range excludes its maximum, so this wait is always 1
            // second.
            float rTime = Random.Range(1, 2);
            yield return new WaitForSeconds(rTime);
            // An instance counts as gone only when it is width units, e.g. 20, past the camera's
            // left edge.
            left = cam.ViewportToWorldPoint(Vector3.zero).x - width;

            for (int i = 0; i < poolCount; i++)
            {
                if (pool[i].gameObject.activeInHierarchy)
                {
                    if (pool[i].position.x < left)
                    {
                        pool[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
