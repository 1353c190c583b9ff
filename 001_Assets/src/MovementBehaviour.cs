/*
 * On leaving a state, checks layer 0's current state and sends a message to the animator's object:
 * OnStopMovement for "Idle", or AnalizePath with -1 for "Stand".
 */
using UnityEngine;

/// <summary>
/// Поведение при передвижнии
/// </summary>
public class MovementBehaviour : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var anim = animator.GetCurrentAnimatorStateInfo(0);
        if (anim.IsName("Idle"))
        {
            animator.SendMessage("OnStopMovement");
        }
        if(anim.IsName("Stand"))
        {            
            animator.SendMessage("AnalizePath", (int)-1);
        }
    }
}
