/*
 * Pools inactive copies of each landscape's let prefabs, poolCount per prefab, keyed by landscape,
 * and places them through the static CreateLet. A coroutine started in OnEnable frees, every two
 * seconds, the lets that have fallen behind the camera's left edge. DeactivateVisible frees the
 * lets in view, and a restart frees all of them. A let is free while inactive, and freeing it
 * means deactivating it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LetGenerator : MonoBehaviour
{
    [System.Serializable]
    public class Settings
    {
        public float sideIndent;
    }

    /// <summary>
    /// The let prefabs placed on one kind of landscape.
    /// </summary>
    [System.Serializable]
    public class LandscapeLets
    {
        public Landscape landscape;
        public GameObject[] prefabs;
    }

    public static LetGenerator instance;

    /// <summary>
    /// Static copy of the inspector settings, set in Awake for other scripts to read.
    /// </summary>
    public static Settings settings;

    [SerializeField]
    private Settings m_settings;

    [SerializeField]
    private int poolCount = 3;
    [SerializeField]
    private LandscapeLets[] letPrefabs;

    private Dictionary<Landscape, List<GameObject>> pool = new Dictionary<Landscape, List<GameObject>>();

    private void Awake()
    {
        CreateSingleton();

        settings = m_settings;

        CreatePool();

        Restart.OnRestart += Reset;
    }

    private void OnDestroy()
    {
        Restart.OnRestart -= Reset;
    }

    private void CreateSingleton()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    private void OnEnable()
    {
        // Started by name, so StopAllCoroutines in OnDisable ends it and re-enabling starts a
        // fresh one; Awake has filled the pool by then.
        StartCoroutine("Collector");
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void CreatePool()
    {
        for (int i = 0; i < letPrefabs.Length; i++)
        {
            // Entries that share a landscape add to one list: two prefabs with poolCount 3 give
            // that landscape 6 lets.
            if (!pool.ContainsKey(letPrefabs[i].landscape))
                pool[letPrefabs[i].landscape] = new List<GameObject>();

            foreach (GameObject pref in letPrefabs[i].prefabs)
            {
                for (int n = 0; n < poolCount; n++)
                {
                    GameObject let = Instantiate(pref, transform);
                    let.SetActive(false);
                    pool[letPrefabs[i].landscape].Add(let);
                }
            }
        }
    }

    /// <summary>
    /// Takes a random free let of that landscape (random start, scanning forward); does nothing
    /// when all are in use.
    /// </summary>
    public static void CreateLet(Vector3 pos, Landscape landscape)
    {
        List<GameObject> lets;

        // A landscape with no entry places nothing; instance is set in Awake, so this needs the
        // generator to be awake.
        if (!instance.pool.TryGetValue(landscape, out lets))
            return;

        int start = Random.Range(0, lets.Count);

        for (int i = 0; i < lets.Count; i++)
        {
            GameObject let = lets[(start + i) % lets.Count];

            if (!let.activeSelf)
            {
                let.transform.position = pos;
                let.SetActive(true);
                return;
            }
        }
    }

    public void DeactivateVisible()
    {
        Camera cam = Camera.main;
        // Viewport (0,0) and (1,1) map to the camera's left and right edges in world x, and the
        // let's pivot x is what gets tested.
        float left = cam.ViewportToWorldPoint(Vector3.zero).x;
        float right = cam.ViewportToWorldPoint(Vector3.one).x;

        Deactivate(x => x >= left && x <= right);
    }

    /// <summary>Frees every let whose x passes the test.</summary>
    private void Deactivate(System.Predicate<float> free)
    {
        foreach (List<GameObject> lets in pool.Values)
        {
            foreach (GameObject let in lets)
            {
                if (free(let.transform.position.x))
                    let.SetActive(false);
            }
        }
    }

    private IEnumerator Collector()
    {
        // One WaitForSeconds is reused for every wait, so the first sweep comes 2 s after
        // enabling.
        WaitForSeconds timer = new WaitForSeconds(2f);

        while (true)
        {
            yield return timer;

            float left = Camera.main.ViewportToWorldPoint(Vector3.zero).x;

            Deactivate(x => x < left);
        }
    }

    private void Reset()
    {
        Deactivate(x => true);
    }
}
