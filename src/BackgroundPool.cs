/*
 * Creates poolCount inactive copies of every back and middle prefab under this object and keeps
 * them in two static lists, so GetRandomAvailable works without a reference to the pool. A block
 * counts as free while its object is inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundPool : MonoBehaviour
{
    [SerializeField]
    private GameObject[] backPrefs;
    [SerializeField]
    private GameObject[] middlePrefs;
    [SerializeField]
    private int poolCount = 2;

    private static List<BackgroundBlock> backPool;
    private static List<BackgroundBlock> middlePool;

    private void Awake()
    {
        backPool = CreatePool(backPrefs);
        middlePool = CreatePool(middlePrefs);
    }

    private List<BackgroundBlock> CreatePool(GameObject[] prefs)
    {
        List<BackgroundBlock> result = new List<BackgroundBlock>();

        foreach (GameObject pref in prefs)
        {
            for (int i = 0; i < poolCount; i++)
            {
                GameObject block = Instantiate(pref, transform);
                block.SetActive(false);
                result.Add(block.GetComponent<BackgroundBlock>());
            }
        }

        return result;
    }

    /// <summary>
    /// A random inactive block of that layer (random start, scanning forward), or null if all are
    /// in use.
    /// </summary>
    public static BackgroundBlock GetRandomAvailable(BackgroundBlockLayer layer)
    {
        List<BackgroundBlock> pool = layer == BackgroundBlockLayer.Back ? backPool : middlePool;

        // Range with ints excludes the top value: with 4 blocks and start 2, the scan checks 2, 3,
        // 0, 1. An empty list skips the loop and returns null.
        int start = Random.Range(0, pool.Count);

        for (int i = 0; i < pool.Count; i++)
        {
            BackgroundBlock block = pool[(start + i) % pool.Count];

            if (!block.gameObject.activeSelf)
                return block;
        }

        return null;
    }
}
