/*
 * Crossfades menu and game music between two sources. PlayMenu and PlayGame cancel the opposite
 * fade, then fade if the other track is playing or switch at once. Fades run over
 * transitionDuration seconds toward maxVolume, the level SetVolume sets.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour {

	public AudioSource menuSource;
	public AudioSource gameSource;
	/// <summary>
	/// Stays zero until SetVolume runs, and both fades lerp toward it.
	/// </summary>
	private float maxVolume;
	public float transitionDuration = 1f;
	public void PlayMenu()
	{
		// Stopping by name works because the fades are started by name, so two fades never fight
		// over the volumes.
		StopCoroutine("PlayGameAsync");
		if(gameSource.isPlaying)
			StartCoroutine("PlayMenuAsync");
		else
		{ 
			gameSource.Stop();
			menuSource.Play();}
	}
	public void PlayGame()
	{
		StopCoroutine("PlayMenuAsync");
		if(menuSource.isPlaying)
			StartCoroutine("PlayGameAsync");
		else
		{
			gameSource.Play();
			menuSource.Stop();
		}

	}

	private IEnumerator PlayMenuAsync() {
		float timer = 0f;
		float step = 0f;
		menuSource.volume = 0f;
		menuSource.Play();
		while (timer <= 1f) {
			// With a duration of 1 at 60 fps, each step is about 0.0167, so the fade lasts about
			// 60 frames.
			step = Time.deltaTime/transitionDuration;
			gameSource.volume = Mathf.Lerp(maxVolume,0f, timer);
			menuSource.volume = Mathf.Lerp(0f,maxVolume, timer);
			timer += step;
			yield return null;
		}
		// The last pass can end just below 1, so the volume is pinned to maxVolume here.
		gameSource.Stop();
		menuSource.volume = maxVolume;
	}

	private IEnumerator PlayGameAsync() {
		float timer = 0f;
		float step = 0f;
		gameSource.volume = 0f;
		gameSource.Play();
		while (timer <= 1f) {
			step = Time.deltaTime/transitionDuration;
			menuSource.volume = Mathf.Lerp(maxVolume,0f, timer);
			gameSource.volume = Mathf.Lerp(0f,maxVolume, timer);
			timer += step;
			yield return null;
		}
		menuSource.Stop();
		gameSource.volume = maxVolume;
	}

	public void SetVolume(float volume)
	{
		maxVolume = volume;
		gameSource.volume = maxVolume;
		menuSource.volume = maxVolume;
	}
}
