/*
 * Plays a clip by index as a one-shot, ignoring indices past the array and skipping a busy source
 * unless ignorePlaying is set.
 */
using UnityEngine;

public class SoundEvent : MonoBehaviour {

	[SerializeField] private AudioSource source;
	[SerializeField] private AudioClip[] clips;
	[SerializeField] private bool ignorePlaying;

	public void Play(int index)
	{
		if (index >= clips.Length)
		{
			return;
		}
		if (!source.isPlaying || ignorePlaying)
		{

			source.PlayOneShot(clips[index]);
		}
	}
}
