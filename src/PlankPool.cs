/*
 * A singleton pool of poolCount inactive planks, instantiated from plankPrefs in rotation.
 * GetAvailable returns a random inactive plank without activating it, or null when none is free. A
 * Collector coroutine deactivates planks left of the camera's left edge, and a restart deactivates
 * them all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlankPool : MonoBehaviour
{

	public static PlankPool instance;

	[SerializeField]
	private Transform poolParent;
	[SerializeField]
	private int poolCount = 2;
	[Space(10)]
	[SerializeField]
	private GameObject[] plankPrefs;

	private GameObject[] pool;

	private Camera cam;








	private void Awake()
	{
		CreateSingleton();

		pool = new GameObject[poolCount];

		cam = Camera.main;

		Restart.OnRestart += Reset;

		CreatePool();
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
		StartCoroutine("Collector");
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}


	private void CreatePool()
	{
		int i = 0;

		// Cycles through the prefabs until poolCount planks exist: 3 prefabs and poolCount 5 give
		// prefabs 0, 1, 2, 0, 1.
		while (true)
		{
			for (int prefIndex = 0; prefIndex < plankPrefs.Length; prefIndex++)
			{
				pool[i] = Instantiate(plankPrefs[prefIndex], poolParent);
				pool[i].SetActive(false);

				i++;

				if (i == poolCount)
				{
					return;
				}
			}
		}
	}

	public GameObject GetAvailable()
	{
		// A random start spreads picks over the pool; the scan wraps to index 0, so every slot is
		// checked.
		int startIndex = Random.Range(0, pool.Length);

		// Checked first because the wrapping loop below only ends when it finds an inactive plank.
		if (!AvailableExist())
		{
			return null;
		}

		while (true)
		{
			if (!pool[startIndex].activeInHierarchy)
			{
				return pool[startIndex];
			}

			startIndex++;

			if (startIndex == pool.Length)
			{
				startIndex = 0;
			}
		}
	}

	private bool AvailableExist()
	{
		for (int i = 0; i < poolCount; i++)
		{
			if (!pool[i].activeInHierarchy)
			{
				return true;
			}
		}

		return false;
	}




	private void Reset()
	{
		for (int i = 0; i < poolCount; i++)
		{
			pool[i].SetActive(false);
		}
	}


	private IEnumerator Collector()
	{
		// The interval is drawn once, so ticks keep that fixed period until the component is
		// re-enabled.
		float time = Random.Range(2f, 2.5f);
		WaitForSeconds timer = new WaitForSeconds(time);

		while (true)
		{
			yield return timer;

			Collect();
		}
	}

	private void Collect()
	{
		float camPosX = cam.ViewportToWorldPoint(Vector3.zero).x;

		for (int i = 0; i < poolCount; i++)
		{
			if (pool[i].activeInHierarchy)
			{
				// A plank whose pivot is left of the camera's left edge is switched off and
				// becomes free for GetAvailable.
				if (pool[i].transform.position.x < camPosX)
				{
					pool[i].SetActive(false);
				}
			}
		}
	}


	/// <summary>
	/// Matches by substring of the instance name, which Instantiate builds from the prefab name
	/// plus "(Clone)".
	/// </summary>
	public List<GameObject> GetPlanksOfType(string type)
	{
		List<GameObject> result = new List<GameObject>();

		for (int i = 0; i < pool.Length; i++)
		{
			if (pool[i].name.Contains(type))
				result.Add(pool[i]);
		}

		return result;
	}

}
