using UnityEngine;
using Spine;

public class AnimationMixTest : MonoBehaviour {
	Spine.Unity.SkeletonAnimation skeletonAnimation;
    [Spine.Unity.SpineAnimation]
	public string spineAnimation;
	// Use this for initialization
	void Start () {
		skeletonAnimation = GetComponent<Spine.Unity.SkeletonAnimation>();

	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Space)){
			// Plays the throw once on track 0, replacing the current animation, then loops Idle
			// after it finishes.
			skeletonAnimation.state.SetAnimation(0, "Throw_knife", false);
			skeletonAnimation.state.AddAnimation(0, "Idle", true, 0f);
		}
	
	}
}
