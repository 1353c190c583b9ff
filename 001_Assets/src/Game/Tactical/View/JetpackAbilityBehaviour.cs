/*
 * Ability behaviour whose only member, OnCompleteJet, has an empty body.
 */
using System;
using Assets.Scripts.Game.Sound;
using Object = UnityEngine.Object;

namespace Game.Tactical.View
{
    using UnityEngine;

    public class JetpackAbilityBehaviour : BaseAbilityBehaviour
    {
        private void OnCompleteJet()
        {
        }
    }
}
