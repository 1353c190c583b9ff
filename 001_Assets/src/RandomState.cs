/*
 * On entering the state machine, writes Random.Range(minRange, maxRange) into the named integer
 * parameter; the maximum is exclusive, so the defaults always give 0.
 */
using UnityEngine;

public class RandomState : StateMachineBehaviour
{
    public int minRange;
    public int maxRange = 1;
    public string parameterName = string.Empty;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        int random = Random.Range(minRange, maxRange);

        animator.SetInteger(parameterName, random);
    }
}
