/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
namespace Assets.Scripts.Game.UI.Common 
{
    using UnityEngine;
    using UnityEngine.UI;
    public class UiTutorialHighLight : MonoBehaviour 
    {
    }
}
