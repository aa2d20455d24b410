/*
 * Animator state logic for the mech. Once the state is 70% through, each frame sets or clears the
 * Rocket trigger at random. Leaving the state hides both muzzle flashes.
 */
using UnityEngine;

public class MechAnim : StateMachineBehaviour {

    int iRocket = Animator.StringToHash("Rocket");

    int probRocket = 40;


	// OnStateUpdate is called once per frame during the state
	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	    if (stateInfo.normalizedTime > 0.7f)
	    {
		    // The draw is 1 to 99 and is redrawn every frame, so each late frame has about a 40%
		    // chance of setting the trigger.
		    int rand = Random.Range(1, 100);
		    if (rand <= probRocket)
		    {
			    animator.SetTrigger(iRocket);
		    }
		    else
		    {
			    animator.ResetTrigger(iRocket);
		    }
	    }
	}

	// OnStateExit is called when the state is left
	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        Transform MuzzleFlashRight = Utils.GetChild(animator.transform, "MuzzleFlashRight", true);
        Transform MuzzleFlashLeft = Utils.GetChild(animator.transform, "MuzzleFlashLeft", true);
        MuzzleFlashRight.gameObject.SetActive(false);
        MuzzleFlashLeft.gameObject.SetActive(false);
	}
}
