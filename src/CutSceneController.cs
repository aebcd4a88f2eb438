/*
 * Plays the intro cut-scene through this object's AudioSource, using the Russian clip when the
 * system language is Russian and the English clip otherwise. After timeToAllowSkip seconds, either
 * a click or the end of playback loads the Skeleton_Run scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

[RequireComponent(typeof(AudioSource))]
public class CutSceneController : MonoBehaviour {
	public VideoPlayer player;
	public VideoClip rusVersion;
	public VideoClip engVersion;
	AudioSource audioSource;

	[Space(6)]
	public float timeToAllowSkip = 3f;
	bool allowToSkip;
	bool sceneIsLoading;

	// Start is called before the first frame update
	void Start () {
		if (Application.systemLanguage == SystemLanguage.Russian)
			player.clip = rusVersion;
		else
			player.clip = engVersion;

		audioSource = GetComponent<AudioSource> ();
		player.SetTargetAudioSource (0, audioSource);

		player.Play ();
		audioSource.Play ();

		StartCoroutine (WaitToSkip ());
	}

	// Update is called once per frame
	void Update () {
		if (allowToSkip) {
			if (Input.GetMouseButtonDown (0) && !sceneIsLoading) {
				// Setting the flag first stops both branches from asking for the load again on
				// later frames.
				sceneIsLoading = true;
				audioSource.Stop ();
				player.Stop ();
				LoadingScene.instance.LoadScene ("Skeleton_Run");
			}

			if (!player.isPlaying && !sceneIsLoading) {
				sceneIsLoading = true;
				LoadingScene.instance.LoadScene ("Skeleton_Run");
			}
		}
	}



	IEnumerator WaitToSkip () {
		yield return new WaitForSeconds (timeToAllowSkip);
		allowToSkip = true;
	}
}
