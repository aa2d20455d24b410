/*
 * Hides the child named MuzzleFlash whenever the animator leaves the state this behaviour is
 * attached to.
 */
using UnityEngine;

public class VanguardAnim : StateMachineBehaviour {
    
	// OnStateExit is called when the state is left
	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        Transform MuzzleFlash = Utils.GetChild(animator.transform, "MuzzleFlash", true);
        MuzzleFlash.gameObject.SetActive(false);
	}
}
