/*
 * Places chains over terrain now and then and removes them once they scroll off screen.
 * CreateChain passes a vertex list through a chance gate and lifts its highest vertex by
 * chainHeight. It drops a ray onto terrain a random distance to one side for the other end,
 * rejects the pair if terrain blocks the line between them, then builds a Chain child. Awake
 * copies material and thickness to statics for Chain to read, Collector culls on a timer while
 * enabled, and the restart event destroys every chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChainsGenerator : MonoBehaviour
{
    [SerializeField] private float minLength = 10f;
    [SerializeField] private float maxLength = 50f;
    [SerializeField] private float chainHeight = 2f;
    [SerializeField, Range(0, 100), Space(6)] private int chanseToCreate = 50;

    [SerializeField] private Material m_chainMaterial;
    [SerializeField] private float m_thickness = 0.5f;

    private bool lastTerrainCreated;

    private List<Chain> chainPool = new List<Chain>();

    private Camera cam;
    
    public static Material chainMaterial;
    public static float thickness;
    /// <summary>
    /// A second instance removes only this component, not its GameObject.
    /// </summary>
    public static ChainsGenerator instance = null;

    private void Awake()
    {
        CreateSingleton ();

        chainMaterial = m_chainMaterial;
        thickness = m_thickness;
        cam = Camera.main;

        Restart.OnRestart += CollectAll;
    }
    private void OnDestroy()
    {
        Restart.OnRestart -= CollectAll;
    }

    private void CreateSingleton()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }

    private void OnEnable()
    {
        StartCoroutine(nameof(Collector));
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    public void CreateChain(List<Vector3> vertices)
    {
        // проверка условия на создание цепочки. вероятность коллизии меньше
        if (DoCreate() == false) return;

        // найти высшую точку поверхности и создать начальную точку
        Vector3 start = FindTopPoint(vertices);
        // Vector3.zero marks failure from the helpers: an empty list, or no suitable terrain under
        // the ray.
        if (start == Vector3.zero) return;

        // создать конечную точку. Наклон цепочки в случайную сторону
        Vector3 end = GetRandomEnd(start);  // конечная точка
        if (end == Vector3.zero) return;

        // проверка сущетсвования прямой видимости между точками
        if (IsLineOfSight(start, end) == false) return;

        // создаем цепочку
        Chain chain = new GameObject("MeshPiece").AddComponent<Chain>();
        // Named MeshPiece and tagged Chain in Setup, so name checks elsewhere treat it like
        // terrain while GetMeshPoint excludes it by tag.
        chain.gameObject.layer = 12;
        chain.transform.SetParent(transform);
        chainPool.Add(chain);
        chain.Setup(start, end);

        lastTerrainCreated = true;
    }

    private Vector3 FindTopPoint(List<Vector3> points)
    {
        int count = points.Count;
        if (count == 0)
            return Vector3.zero;

        Vector3 topPoint = points[0];
        for (int i = 1; i < count; i++)
        {
            if (points[i].y > topPoint.y)
            {
                topPoint = points[i];
            }
        }
        topPoint.z = 0;
        topPoint.y += chainHeight;

        return topPoint;
    }

    private bool DoCreate()
    {
        // After a chain is made the next call is always refused, which also clears the flag;
        // otherwise a roll from 0 to 100 passes when it is at most chanseToCreate, 51 of 101 rolls
        // at 50.
        if (lastTerrainCreated)
        {
            lastTerrainCreated = false;
            return false;
        }
        if(UnityEngine.Random.Range(0, 101) > chanseToCreate)
        {
            return false;
        }
        return true;
    }

    private Vector3 GetRandomEnd(Vector3 top)
    {
        Vector3 randomPoint = top;
        // A coin flip chooses +distance or -distance along x, and the ray then starts 100 units
        // above the top point so it lands on the surface below.
        bool isLeft = UnityEngine.Random.Range(0, 2) == 0;
        float distance = UnityEngine.Random.Range(minLength, maxLength);

        if (isLeft)
            randomPoint.x += distance;
        else
            randomPoint.x -= distance;

        randomPoint.z = 0;
        randomPoint.y += 100;

        return GetMeshPoint(randomPoint);
    }

    private Vector3 GetMeshPoint(Vector3 origin)
    {
        if (Physics.Raycast(origin, Vector3.down, out RaycastHit hit))
        {
            string hitTag = hit.transform.tag;

            // Only the first hit counts, so a bridge or chain above the terrain fails the attempt
            // instead of being skipped.
            if (hit.transform.name == "MeshPiece" && hitTag != "Chain" && hitTag != "Bridge")
            {
                Vector3 point = hit.point;
                point.y += chainHeight;
                return point;
            }
        }
        return Vector3.zero;
    }

    private bool IsLineOfSight(Vector3 pointA, Vector3 pointB)
    {
        Vector3 dir = pointB - pointA;

        RaycastHit[] hits;
        // The ray stops at the end point, so terrain past it does not reject the chain.
        if ((hits = Physics.RaycastAll(pointA, dir, dir.magnitude)).Length > 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                // Any MeshPiece along the segment blocks the chain, other chains included while
                // their collider is on.
                if (hits[i].transform.name == "MeshPiece")
                {
                    return false;
                }
            }
        }
        return true;
    }

    IEnumerator Collector()
    {
        // The interval is rolled once per enable, between 2 and 2.5 seconds.
        float time = UnityEngine.Random.Range(2.0f, 2.5f);
        WaitForSeconds timer = new WaitForSeconds(time);
        
        while(true)
        {
            yield return timer;
            Collect();
        }
    }

    private void Collect()
    {
        int chainCount = chainPool.Count;
        // World x of the camera's bottom-left viewport corner; a chain is removed once its right
        // end lies left of it.
        float borderLine = cam.ViewportToWorldPoint(Vector3.zero).x;
        float rightX;
        Chain chain;

        for (int i = 0; i < chainCount; i++)
        {
            chain = chainPool[i];
            rightX = chain.rightPoint.x;

            if (borderLine > rightX)
            {
                chainPool.Remove(chain);
                Destroy(chain.gameObject);
                // Returning after one removal keeps the loop off the shortened list, so at most
                // one chain goes per tick.
                return;
            }
        }
    }

    public void CollectAll()
    {
        int chainCount = chainPool.Count;

        for (int i = 0; i < chainCount; i++)
        {
            // Destroy takes effect at the end of the frame, so the list can be cleared right away.
            Destroy(chainPool[i].gameObject);
        }
        chainPool.Clear();
    }
}
