using UnityEngine;

/// <summary>
/// /!!! не убирать!!!!
/// скрипт принудительной установки позиции и ротации, при вызове анимации шаг
/// </summary>
public class RootMotionApply : StateMachineBehaviour
{
    /// <summary>
    /// The root motion is written onto the transform on every move step, instead of leaving the
    /// Animator to apply it.
    /// </summary>
    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.transform.position = animator.rootPosition;
        animator.transform.rotation = animator.rootRotation;
    }
}
