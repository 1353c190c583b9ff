/*
 * While its layer is in a transition whose user name is "HasExitTime", resets the IdleType integer
 * parameter to 0 on every update.
 */
using UnityEngine;

public class ResetIdleTypeBehaviour : StateMachineBehaviour
{
	string exitTimeTransitionName = "HasExitTime";
	
	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (animator.IsInTransition(layerIndex))
		{
			if (animator.GetAnimatorTransitionInfo(layerIndex).IsUserName(exitTimeTransitionName) )
			{
				animator.SetInteger("IdleType", 0);
			}
		}
	}

}
