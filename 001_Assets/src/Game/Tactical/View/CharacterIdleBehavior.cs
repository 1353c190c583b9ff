/*
 * Empty component, listed as a requirement of CharacterAnimation.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class CharacterIdleBehavior : MonoBehaviour
    {
    }
}
