/*
 * At Awake, creates poolCount inactive tree groups under this object, each given a sprite in turn
 * from sprites and a random horizontal flip. GetFirstPlan and GetThirdPlan each return the first
 * inactive group and place it on the Player sorting layer, either in front (z -2, order 4) or
 * behind (z 2, order -2). Neither getter activates the group, so it stays available until a caller
 * activates it.
 */
using UnityEngine;

public class TreeGroupPool : MonoBehaviour
{
    public static TreeGroupPool instance = null;

    public Sprite[] sprites;
    public GameObject treeGroupPref;
    public int poolCount;

    GameObject[] pool;

    void Awake()
    {
        CreateSingleton();

        CreatePool();
    }

    void CreateSingleton()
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

    void CreatePool()
    {
        pool = new GameObject[poolCount];

        for (int i = 0; i < poolCount; i++)
        {
            pool[i] = Instantiate(treeGroupPref, transform);

            SpriteRenderer sprite = pool[i].GetComponentInChildren<SpriteRenderer>();
            // Cycles through the sprites: with 3 sprites, groups 0 to 5 get 0, 1, 2, 0, 1, 2. The
            // array must not be empty, because the modulo would then divide by zero.
            sprite.sprite = sprites[i % sprites.Length];
            // Range(0, 2) on integers returns 0 or 1, so about half the groups are flipped.
            sprite.flipX = Random.Range(0, 2) == 0;

            pool[i].gameObject.SetActive(false);
        }

    }

    public GameObject GetFirstPlan()
    {
        GameObject retVal = GetAvailable();
        if (retVal == null)
            return null;

        retVal.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Player";
        retVal.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 4;

        Vector3 pos = retVal.transform.position;
        pos.z = -2;
        retVal.transform.position = pos;

        return retVal;
    }

    public GameObject GetThirdPlan()
    {
        GameObject retVal = GetAvailable();
        if (retVal == null)
            return null;

        retVal.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Player";
        retVal.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = -2;

        Vector3 pos = retVal.transform.position;
        pos.z = 2;
        retVal.transform.position = pos;

        return retVal;
    }

    GameObject GetAvailable()
    {
        for (int i = 0; i < poolCount; i++)
        {
            // Returns null when every group is active, and both plan getters then pass that null
            // on.
            if (!pool[i].gameObject.activeInHierarchy)
                return pool[i];
        }

        return null;
    }
}
