/*
 * Shows or hides a character's weapons according to animator state tags, where a state tagged
 * "HideWeapon" hides them. On enter, the entered state's tag decides; on exit, the layer's current
 * state decides.
 */
using Game.Tactical.View;
using System.Collections.Generic;
using UnityEngine;

public class WeaponVisibilityBehaviour : StateMachineBehaviour
{
    /// <summary>
    /// Static, so every instance of this behaviour shares one entry per character id.
    /// </summary>
    private static Dictionary<int, bool> isWeaponVisibleByCharacter = new Dictionary<int, bool>(); // храним false - чтобы не показывать оружие игроку
    private string noweapon_tag = "HideWeapon"; // имя тэга в аниматоре
    private ICharacter card;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (card == null)
        {
            // Looked up once from the animator's object and cached for later callbacks.
            card = animator.GetComponent<ICharacter>();
        }

        SetVisibleWeapon(card, !stateInfo.IsTag(noweapon_tag));
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var anim = animator.GetCurrentAnimatorStateInfo(layerIndex);
        if (card == null)
        {
            card = animator.GetComponent<ICharacter>();
        }
        SetVisibleWeapon(card, !anim.IsTag(noweapon_tag));
    }

    private void SetVisibleWeapon(ICharacter card, bool visible)
    {
        isWeaponVisibleByCharacter.AddOrUpdate(card.Id, visible);
        // Defaults to visible when no entry exists for this id.
        bool isVisible = true;
        if (isWeaponVisibleByCharacter.ContainsKey(card.Id))
        {
            isVisible = isWeaponVisibleByCharacter[card.Id];
        }
        card.weapons.VisibilityWeapon(isVisible);
    }
}
