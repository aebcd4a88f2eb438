/*
 * Keeps a fixed pool of tree instances made from prefabs and lays them out along x over a stretch
 * chosen by CreateTreeLocation, placing one tree per frame in a coroutine. A tree counts as free
 * whenever it is inactive in the hierarchy, so deactivating a tree is what returns it to the pool.
 * A timed coroutine frees trees that have fallen a tree width behind the camera's left edge. The
 * Restart.OnRestart handler frees every tree.
 */
using System.Collections;
using UnityEngine;

public class TreeGenerator : MonoBehaviour
{
    #region InspectorField
    [SerializeField]
    private GameObject[] treePrefs;
    [SerializeField]
    private Transform firstPlanParent;
    [SerializeField]
    private Transform poolParent;
    [SerializeField]
    private bool isDebug;
    #endregion

    [SerializeField]
    private float treeWidth = 20;
    [SerializeField]
    private float minTreeDistance = 3;
    [SerializeField]
    private float maxTreeDistance = 5;
    [SerializeField]
    private float minHeight = -5;
    [SerializeField]
    private float maxHeight = 5;
    [SerializeField]
    private float minTreeLocationLenth = 20;
    [SerializeField]
    private float maxTreeLocationLenth = 45;
    [SerializeField]
    private float indent = 5;
    [SerializeField]
    private int poolCount = 1;
    /// <summary>
    /// Filled once in Awake and never resized, so at most poolCount trees are ever visible at once.
    /// </summary>
    private GameObject[] pool;
    private GameObject tree;
    private Vector3 position;
    private Vector3 localPosition;
    private Camera cam;
    private float center;
    private float length;
    private float start;
    private float end;

    private bool coroutineWork;


    private void Awake()
    {
        cam = Camera.main;
        pool = new GameObject[poolCount];
        CreatePool();
        // Subscribed here and removed in OnDestroy, so Reset stays hooked up while the component
        // is disabled.
        Restart.OnRestart += Reset;
    }

    private void OnDestroy()
    {
        Restart.OnRestart -= Reset;
    }

    #region Unity
    private void OnEnable()
    {
        StartCoroutine("Collector");
    }

    private void OnDisable()
    {
        // This also halts any placement run mid-way. Collector starts again on the next OnEnable.
        StopAllCoroutines();
    }
    #endregion

    /// <summary>
    /// Cycles through the prefabs in order until poolCount instances exist. With 3 prefabs and
    /// poolCount 5, the instances come from prefabs 0, 1, 2, 0, 1.
    /// </summary>
    private void CreatePool()
    {
        int index = 0;
        while (true)
        {
            for (int i = 0; i < treePrefs.Length; i++)
            {
                pool[index] = Instantiate(treePrefs[i], poolParent);
                pool[index].gameObject.SetActive(false);

                index++;

                if (index == poolCount)
                {
                    return;
                }
            }
        }     
    }



    /// <summary>
    /// Centers a randomly long stretch in the given span, then clamps each end to lie indent inside
    /// it. With startX 0, endX 40, indent 5 and length 45, the center is 20 and start -2.5 becomes
    /// 5, while end 42.5 becomes 35.
    /// </summary>
    public void CreateTreeLocation(float startX, float endX, float y0)
    {
        center = (endX + startX) / 2;
        length = GetRandomTreeLocationLength();

        start = center - length / 2;
        end = center + length / 2;

        if(start < startX + indent)
        {
            start = startX + indent;
        }

        if (end > endX - indent)
        {
            end = endX - indent;
        }

        CreatePlan(start, end, y0);
    }

    /// <summary>
    /// One random height is drawn per call, so every tree in the run shares the same y.
    /// </summary>
    private void CreatePlan(float startX, float endX, float y0)
    {
        position = new Vector3(
            startX, y0 + GetRandomHeight(), firstPlanParent.position.z);

        if (!coroutineWork)
        {
            StartCoroutine("CreatePlanAsync", endX);
        }
    }

    /// <summary>
    /// Places one tree per frame, spaced randomly along x. A tree is placed before the endX check,
    /// so at least one is placed unless the pool has no free tree, which ends the run.
    /// </summary>
    private IEnumerator CreatePlanAsync(float endX)
    {
        coroutineWork = true;

        while (true)
        {
            GameObject tree = GetAvailable();
            if (tree == null)
            {
                coroutineWork = false;

                yield break;
            }
            tree.transform.position = position;
            tree.transform.SetParent(firstPlanParent);
            tree.gameObject.SetActive(true);

            position.x += GetRandomDistance();

            if (position.x > endX)
            {
                coroutineWork = false;

                yield break;
            }

            coroutineWork = false;
            yield return null;
        }
    }

    /// <summary>
    /// Returns the first inactive instance in pool order. When every instance is in use, it logs an
    /// error and returns null.
    /// </summary>
    private GameObject GetAvailable()
    {
        for (int i = 0; i < pool.Length; i++)
        {
            if (!pool[i].gameObject.activeInHierarchy)
            {     
                return pool[i];
            }
        }

        Debug.LogError("Нет свободных деревьев в пуле.");
        return default;
    }


    private float GetRandomDistance()
    {
        return Random.Range(minTreeDistance, maxTreeDistance);
    }

    private float GetRandomHeight()
    {
        return Random.Range(minHeight, maxHeight);
    }

    private float GetRandomTreeLocationLength()
    {
        return Random.Range(minTreeLocationLenth, maxTreeLocationLenth);
    }

    IEnumerator Collector()
    {
        while (true)
        {
            // Waits a random 1.5 to 2 seconds between sweeps.
            float time = Random.Range(1.5f, 2);
            yield return new WaitForSeconds(time);

            CollectPool();
        }
    }

    private void CollectPool()
    {
        // With the camera's left edge at world x 100 and treeWidth 20, trees left of x 80 are
        // freed.
        float endPoint = cam.ViewportToWorldPoint(Vector3.zero).x - treeWidth;
        int length = pool.Length;

        for (int i = 0; i < length; i++)
        {
            // The tree field is reused here as a loop variable.
            tree = pool[i];
            if (tree.activeInHierarchy)
            {
                if (endPoint > tree.transform.position.x)
                {
                    tree.SetActive(false);
                    tree.transform.SetParent(poolParent);
                }
            }
        }
    }

    private void Reset()
    {
        for (int i = 0; i < pool.Length; i++)
        {
            pool[i].SetActive(false);
            pool[i].transform.SetParent(poolParent);
        }
    }

    /// <summary>
    /// Unlike Reset, this leaves the trees under their current parent. They still count as free
    /// because they are inactive.
    /// </summary>
    public void DeactivateAll()
    {
        int length = pool.Length;
        for (int i = 0; i < length; i++)
        {
            pool[i].SetActive(false);
        }
    }

    private void Log(string line)
    {
        if (isDebug)
        {
            Debug.Log(line);
        }
    }
}
