/*
 * Cross-fades between animator controller playables through a two-input mixer that feeds this
 * playable. Both mixer inputs exist from construction, and Initialize recreates them empty before
 * playing a controller with no fade. Crossfade plugs the new controller into the port named by
 * __freePort, then flips __freePort so it names the other, previously playing input. PrepareFrame
 * then raises the new input's weight and lowers the old one's by a fixed step each frame until the
 * fade ends.
 */
using UnityEngine;
using UnityEngine.Experimental.Director;

public class CrossFadeMixerPlayable : CustomAnimationPlayable
{
    AnimationMixerPlayable animatorMixer;

    float m_TransitionTime;
    float m_TransitionDuration = 1.0f;

    bool m_InTransition;

    /// <summary>
    /// The port that receives the next controller; after each Crossfade it names the outgoing
    /// input, so the two ports alternate.
    /// </summary>
    FreePort __freePort;

    float __frameDuration;

    enum FreePort
    {
        PORT0 = 0,
        PORT1 = 1
    }

    public CrossFadeMixerPlayable()
        : base()
    {
        animatorMixer = AnimationMixerPlayable.Create();
        Playable.Connect(animatorMixer, this);
        animatorMixer.AddInput(Playable.Null);
        animatorMixer.AddInput(Playable.Null);

        __freePort = FreePort.PORT0;
    }

    public void Initialize(RuntimeAnimatorController basecontroller)
    {
        animatorMixer.RemoveAllInputs();
        animatorMixer.AddInput(Playable.Null);
        animatorMixer.AddInput(Playable.Null);
        __freePort = FreePort.PORT0;

        Play(AnimatorControllerPlayable.Create(basecontroller));
    }

    public void Play(AnimatorControllerPlayable controller)
    {
        Crossfade(controller, 0.0f, 30);
    }

    public void Crossfade(AnimatorControllerPlayable controller, float transitionDuration, int frameRate = 30)
    {
        m_TransitionTime = 0.0f;
        __frameDuration = 1.0f / frameRate;

        // The input being replaced is the one that faded out last time; it is rewound and paused
        // before being disconnected.
        Playable lastPlayed = animatorMixer.GetInput((int)__freePort);
        if (lastPlayed != Playable.Null)
        {
            lastPlayed.time = 0.0;
            lastPlayed.state = PlayState.Paused;
            Playable.Disconnect(animatorMixer, (int)__freePort);
        }

        Playable.Connect(controller, animatorMixer, 0, (int)__freePort);
        controller.time = 0.0;
        controller.state = PlayState.Playing;

        if (__freePort == FreePort.PORT0)
        {
            __freePort = FreePort.PORT1;
        }
        else
        {
            __freePort = FreePort.PORT0;
        }

        m_TransitionDuration = transitionDuration;
        m_InTransition = true;
    }

    public override void PrepareFrame(FrameData info)
    {
        if (m_InTransition)
        {
            if (m_TransitionTime <= m_TransitionDuration)
            {
                // Time advances by 1/frameRate per call, not by real elapsed time: a duration of
                // 0.5 at 30 fps reaches full weight after 15 calls, and a duration of 0, as used
                // by Play, goes straight to weight 1 because the clamped ratio saturates.
                m_TransitionTime += __frameDuration;
                float weight1 = Mathf.Clamp01((m_TransitionTime) / m_TransitionDuration);
                animatorMixer.SetInputWeight(1 - (int)__freePort, weight1);
                animatorMixer.SetInputWeight((int)__freePort, 1.0f - weight1);
            }
            else
            {
                // Once the fade is done the outgoing input keeps zero weight, so the mixer still
                // has two inputs.
                animatorMixer.SetInputWeight((int)__freePort, 0.0f);
                m_InTransition = false;
            }
        }
    }
}
