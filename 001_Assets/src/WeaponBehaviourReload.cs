/*
 * Sends OnReloadComplete to the animator's object whenever this state exits.
 */
using UnityEngine;

public class WeaponBehaviourReload : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SendMessage("OnReloadComplete");
    }
}
