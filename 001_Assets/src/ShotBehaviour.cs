/*
 * Sends OnShotAnimationEnd to the animator's object whenever this state exits.
 */
using UnityEngine;

public class ShotBehaviour : StateMachineBehaviour
{

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SendMessage("OnShotAnimationEnd");
    }

}
