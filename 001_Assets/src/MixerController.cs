/*
 * Drives the object's Animator through the experimental Director playables. Start creates a
 * cross-fade mixer and plays it on the Animator. Add then fills grenade from the serialized
 * controller and initializes the cross-fade with the controller passed in, so it relies on Start
 * having run.
 */
using UnityEngine;
using UnityEngine.Experimental.Director;


public class MixerController : MonoBehaviour
{

    public RuntimeAnimatorController controller;
    
    public AnimationMixerPlayable _mixer;

    CrossFadeMixerPlayable crossfade;

    public AnimatorControllerPlayable grenade;

    void Start()
    {
        crossfade = Playable.Create<CrossFadeMixerPlayable> ();

        gameObject.GetComponent<Animator> ().Play (crossfade);
    }

    public void Add(RuntimeAnimatorController c)
    {
        grenade = AnimatorControllerPlayable.Create(controller);
        crossfade.Initialize(c);
    }

    public void Play(int i, float w)
    {
    }


    void Update()
    {
        
    }
}
