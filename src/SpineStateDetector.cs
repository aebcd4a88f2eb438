/*
 * When an Animator state is entered, plays the named Spine animation on track 0 of the same
 * object's SkeletonAnimation.
 */
using UnityEngine;

using Spine.Unity;



public class SpineStateDetector : StateMachineBehaviour {

    public string animationName;
    public float speed = 1F;
    public bool loop = true;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        var skeletonAnimation = animator.GetComponent<SkeletonAnimation>();
        var state = skeletonAnimation.state;

        // timeScale is set on the returned track entry, so speed applies only to this animation.
        state.SetAnimation(0, animationName, loop ).timeScale = speed;
	}
}
