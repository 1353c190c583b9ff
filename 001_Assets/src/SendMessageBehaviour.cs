/*
 * Sends configured messages to the animator's object when the state this behaviour sits on is
 * entered or exited. Each StateAction chooses the event and a filter on the current state, the
 * next state or both, matched by name or by tag. It also holds the method name, the argument and
 * the send options for SendMessage. OnStateEnter and OnStateExit select the non-null entries for
 * their event and pass them to SendMessages, which tests each entry on its own.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

[Serializable]
public class StateAction
{
    public string methodName;
    public object parameters;
    public SendMessageOptions options;
    public StateSendMessage stateDispatch;
    public State state;
    public bool byTagName;
    public string currentStateName;
    public string nextStateName;

    /// <summary>
    /// Any always sends; Current tests the state info passed in; Next tests the layer's next state;
    /// CurrentAndNext needs both of them to match.
    /// </summary>
    public enum State
    { 
        Any,
        Current,
        Next,
        CurrentAndNext
    }

    public enum StateSendMessage
    { 
        OnStateEnter,
        OnStateExit
    }

}

public class SendMessageBehaviour : StateMachineBehaviour
{
    [SerializeField]
    public List<StateAction> messages = new List<StateAction>();

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var messages_ = messages.Where(x => x != null && x.stateDispatch == StateAction.StateSendMessage.OnStateEnter).ToList();
        SendMessages(animator, stateInfo, layerIndex, messages_);
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var messages_ = messages.Where(x => x != null && x.stateDispatch == StateAction.StateSendMessage.OnStateExit).ToList();
        SendMessages(animator, stateInfo, layerIndex, messages_);
    }

    void SendMessages(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, List<StateAction> messages)
    {
        bool send = false;
        foreach (var item in messages)
        {
            // Reset for each entry, so a match on one entry cannot make a later entry send.
            send = false;
            if (item.state == StateAction.State.Any)
            {
                send = true;
            }
            else if (item.state == StateAction.State.Current)
            {
                if (IsName(stateInfo, item.currentStateName, item.byTagName))
                {
                    send = true;
                }
            }
            else if (item.state == StateAction.State.Next)
            {
                // The next state info is read from the same layer the callback fired for.
                var next = animator.GetNextAnimatorStateInfo(layerIndex);
                if (IsName(next, item.nextStateName, item.byTagName))
                {
                    send = true;
                }
            }
            else if (item.state == StateAction.State.CurrentAndNext)
            {
                var next = animator.GetNextAnimatorStateInfo(layerIndex);
                if (IsName(stateInfo, item.currentStateName, item.byTagName) && IsName(next, item.nextStateName, item.byTagName))
                {
                    send = true;
                }
            }

            if (send)
            {
                // With SendMessageOptions.RequireReceiver, a method name that nothing handles logs
                // an error; DontRequireReceiver ignores it.
                animator.SendMessage(item.methodName, item.parameters, item.options);
            }
        }
    }

    bool IsName(AnimatorStateInfo state, string name, bool byTagName = false)
    {
        if (byTagName)
        {
            return state.IsTag(name);
        }
        else
        {
            return state.IsName(name);
        }
    }
}
