/*
 * A singleton that pre-instantiates fixed pools of bridges in four sizes, plus warning planks, all
 * inactive under parent. CreateBridge takes an inactive bridge of the requested MeshRuleController
 * distance, lowers or raises it by offsetY and sets it up with this object's PlankPool. It then
 * activates the bridge and drops a warning plank onto the ground mesh a random distance before it.
 * A Collector coroutine deactivates items that scroll past the camera's left edge, and a restart
 * deactivates them all. Pool sizes are fixed in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PlankPool))]
public class Bridge : MonoBehaviour
{
	public static Bridge instance;

	[SerializeField]
	private GameObject invisibleBridge;
	[SerializeField]
	private GameObject smallBridge;
	[SerializeField]
	private GameObject mediumBridge;
	[SerializeField]
	private GameObject largeBridge;


	[SerializeField]
	private Transform parent;

	/// <summary>
	/// Number of bridges of each size created in Awake; no more are made later.
	/// </summary>
	[SerializeField]
	private int poolCount = 2;
	[SerializeField]
	private float offsetY = -1f;

	[Space(10)]
	[SerializeField]
	private GameObject warningPlankPref;

	[SerializeField]
	private int wPoolCount = 3;
	/// <summary>
	/// World x range behind the bridge start in which the warning plank is placed.
	/// </summary>
	[SerializeField]
	private float minWarningPlankDistance = 40f;
	[SerializeField]
	private float maxWarningPlankDistance = 60f;



	private Transform[] invisiblePool;
	private Transform[] smallPool;
	private Transform[] mediumPool;
	private Transform[] largePool;

	private Transform[] wpPool;

	private Camera cam;

	private PlankPool plankPool;

	// Used for creating wp.
	private RaycastHit hit;





	private void Awake()
	{
		// Destroy is deferred to the end of the frame, so the rest of Awake still runs on a
		// duplicate instance.
		CreateSingleton();


		cam = Camera.main;

		invisiblePool = new Transform[poolCount];
		smallPool = new Transform[poolCount];
		mediumPool = new Transform[poolCount];
		largePool = new Transform[poolCount];

		wpPool = new Transform[wPoolCount];


		plankPool = GetComponent<PlankPool>();


		CreatePools();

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
			// Removes only this component, not its GameObject.
			Destroy(this);
		}
	}

	private void OnEnable()
	{
		// Started by name; OnDisable stops every coroutine on this component.
		StartCoroutine("Collector");
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}


	private void CreatePools()
	{
		// All four size pools share poolCount; each item starts inactive so GetAvailable treats it
		// as free.
		for (int i = 0; i < poolCount; i++)
		{
			invisiblePool[i] = Instantiate(invisibleBridge, parent).transform;
			invisiblePool[i].gameObject.SetActive(false);

			smallPool[i] = Instantiate(smallBridge, parent).transform;
			smallPool[i].gameObject.SetActive(false);

			mediumPool[i] = Instantiate(mediumBridge, parent).transform;
			mediumPool[i].gameObject.SetActive(false);

			largePool[i] = Instantiate(largeBridge, parent).transform;
			largePool[i].gameObject.SetActive(false);
		}


		for (int i = 0; i < wPoolCount; i++)
		{
			wpPool[i] = Instantiate(warningPlankPref, parent).transform;
			wpPool[i].gameObject.SetActive(false);
		}

	}

	public void CreateBridge(MeshRuleController.MeshDistance distType, Vector3 position)
	{
		Transform bridge = null;

		switch (distType)
		{
			case MeshRuleController.MeshDistance.Small:

				bridge = GetAvailable(smallPool);

				break;

			case MeshRuleController.MeshDistance.Medium:

				bridge = GetAvailable(mediumPool);

				break;

			case MeshRuleController.MeshDistance.Large:

				bridge = GetAvailable(largePool);

				break;

			// An inactive invisible bridge is looked up, but the method returns before placing or
			// enabling it, so a jump gets neither bridge nor warning plank.
			case MeshRuleController.MeshDistance.Jump:

				bridge = GetAvailable(invisiblePool);

				return;

			default:
				return;
		}

		// GetAvailable returns null when every bridge of this size is active.
		if (bridge == null)
		{
			Debug.LogError("Нет доступных мостов текущего размера (" + distType + ")");
			return;
		}


		// position is a copied struct, so the caller's vector is unchanged; the warning plank
		// below uses the shifted value.
		position.y += offsetY;
		bridge.position = position;

		// The bridge receives this object's PlankPool before it is activated.
		bridge.GetComponent<BridgeController>().Setup(plankPool);
		bridge.gameObject.SetActive(true);


		CreateWarningPlank(position);
	}


	private void CreateWarningPlank(Vector3 startPos)
	{
		Transform wp = GetAvailable(wpPool);

		if (wp == null)
		{
			Debug.LogError("Нет доступных табличек \"ВНИМАНИЕ!\" в пуле.");
			return;
		}


		// With a range of 40 to 60, a roll of 50 puts the ray start 50 units left of the bridge
		// and 50 units above it.
		float rand = Random.Range(minWarningPlankDistance, maxWarningPlankDistance);

		Vector3 wpPos = startPos;
		wpPos.x -= rand;
		wpPos.y += 50f;

		wpPos = GetShotMeshPoint(wpPos);
		// Vector3.zero stands for no ground hit; the plank then stays inactive and free. A real
		// hit exactly at the origin is dropped the same way.
		if (wpPos == Vector3.zero)
			return;

		wp.position = wpPos;
		// Aligns the plank's up axis with the surface normal from the same raycast.
		wp.up = hit.normal;

		wp.gameObject.SetActive(true);
	}

	private Vector3 GetShotMeshPoint(Vector3 original)
	{
		if (Physics.Raycast(original, Vector3.down, out hit))
		{
			// Only a first hit on an object named exactly "MeshPiece" counts as ground.
			if (hit.transform.name == "MeshPiece")
				return hit.point;
		}

		return Vector3.zero;
	}



    /// <summary>
    /// Linear scan that returns the first inactive item, or null if all are in use.
    /// </summary>
    private Transform GetAvailable(Transform[] pool)
    {
        for (int i = 0; i < pool.Length; i++)
        {
            if (!pool[i].gameObject.activeInHierarchy)
            {
                return pool[i];
            }
        }

        return null;
    }



    private IEnumerator Collector()
    {
        float time = 0;

        while (true)
        {
            time = Random.Range(1.5f, 2f);

            yield return new WaitForSeconds(time);

            float camPosX = cam.ViewportToWorldPoint(Vector3.zero).x;

            // The invisible pool is handled neither here nor in Reset.
            Collect(smallPool, camPosX);
            Collect(mediumPool, camPosX);
            Collect(largePool, camPosX);

            for (int i = 0; i < wPoolCount; i++)
            {
                if (wpPool[i].gameObject.activeInHierarchy)
                {
                    // Warning planks get a 5-unit margin past the left edge before they are
                    // hidden.
                    if (wpPool[i].position.x < camPosX - 5f)
                    {
                        wpPool[i].gameObject.SetActive(false);
                    }
                }
            }
        }
    }

	private void Collect(Transform[] pool, float posX)
	{
		for (int i = 0; i < pool.Length; i++)
		{
			if (pool[i].gameObject.activeInHierarchy)
			{
				// Compares the pivot x with the camera's left edge; items left of it are
				// deactivated and become free for reuse.
				if (pool[i].position.x < posX)
				{
					pool[i].gameObject.SetActive(false);
				}
			}

		}
	}


	private void Reset()
	{
		DisableAll(smallPool);
		DisableAll(mediumPool);
		DisableAll(largePool);

		for (int i = 0; i < wPoolCount; i++)
		{
			wpPool[i].gameObject.SetActive(false);
		}
	}

	private void DisableAll(Transform[] pool)
	{
		for (int i = 0; i < pool.Length; i++)
		{
			pool[i].gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// Returns a new list holding the same Transforms as the named pool; an unknown name falls back
	/// to the invisible pool.
	/// </summary>
	public List<Transform> GetBridgesOfType(string type)
	{
		switch (type)
		{
			case "Invisible":
				return ToList(invisiblePool);
			case "Small":
				return ToList(smallPool);
			case "Medium":
				return ToList(mediumPool);
			case "Large":
				return ToList(largePool);
			default:
				return ToList(invisiblePool);
		}
	}

	private List<Transform> ToList(Transform[] array)
	{
		List<Transform> result = new List<Transform>();

		for (int i = 0; i < array.Length; i++)
		{
			result.Add(array[i]);
		}

		return result;
	}


}
