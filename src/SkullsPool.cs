/*
 * Reuses a fixed set of skull objects created under this transform. The first instance becomes the
 * singleton, builds the static pool and hooks Reset to restarts, while later copies remove
 * themselves. SetSkull shows a free skull at a position, and Reset hides every skull.
 */
using UnityEngine;

public class SkullsPool : MonoBehaviour {

    public static SkullsPool instance = null;

	[SerializeField]
    private GameObject skullPerf;

    /// <summary>
    /// Built by the singleton's Awake; a duplicate component leaves it alone.
    /// </summary>
    private static GameObject[] pool; 

    [SerializeField]
    private int poolCount = 10;


    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // This removes only the component, leaving its GameObject in place.
            Destroy(this);
            return;
        }

        GeneratePool();

        Restart.OnRestart += Reset;        
    }

	void OnDestroy () {
        Restart.OnRestart -= Reset;
    }
    
    private void GeneratePool()
    {
        // With a count of zero or less no pool is built, and SetSkull and Reset skip their loops.
        if(poolCount <= 0)
        {
            return;
        }

        pool = new GameObject[poolCount];
        for(int i = 0; i < poolCount; i++)
        {
            pool[i] = Instantiate(skullPerf, transform);
            pool[i].SetActive(false);
        }
    }

    public static void SetSkull(Vector3 position)
    {
        for(int i = 0; i < instance.poolCount; i++)
        {
            // The first inactive skull is used, and when all are active the request is dropped.
            if(!pool[i].activeInHierarchy)
            {
                pool[i].transform.position = position;
                pool[i].SetActive(true);
                return;
            }
        }
    }
    public void Reset()
    {
        for(int i = 0; i < poolCount; i++)
        {
            pool[i].SetActive(false);
        }
    }
}
