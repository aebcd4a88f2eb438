/*
 * When any collider enters this trigger, this coin's GameObject goes to the TerrainDisplayer
 * pool's Remove; if any link in that chain is missing, nothing happens.
 */
using UnityEngine;

public class CoinPickup : MonoBehaviour
{
	//Called by touching
	void OnTriggerEnter(Collider item)
	{
		TerrainDisplayer terrainDisplayer =  GameObject.FindObjectOfType(typeof(TerrainDisplayer)) as TerrainDisplayer;
		if(terrainDisplayer!=null)
		{
			if(terrainDisplayer.PrefabManager!=null)
			{
				if(terrainDisplayer.PrefabManager.Pool!=null)
				{
					terrainDisplayer.PrefabManager.Pool.Remove(gameObject);
				}
			}
		}
	}
}
