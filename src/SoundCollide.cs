/*
 * Plays a wood-hit sound on collision at most once per cooldown seconds, because the flag blocks
 * repeats until Cooldown clears it.
 */
using UnityEngine;
using System.Collections;

public class SoundCollide : MonoBehaviour {

	public float cooldown = 0.2f;
	private bool isAvailable = true;

	void OnCollisionEnter(Collision collision)
	{
		if(isAvailable)
		{
			isAvailable = false;
			SoundManager.PlaySFX(SoundName.COIN_HIT_WOOD,true);
			StartCoroutine("Cooldown");
		}



	}

	private IEnumerator Cooldown() {
		yield return new WaitForSeconds(cooldown);
		isAvailable = true;
	}
}
