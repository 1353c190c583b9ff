/*
 * Fires an Animator trigger, named in the inspector with "Click" as the default, each time the
 * button is clicked. The listener is added in Start, so clicks before Start do nothing.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.BuyButton
{
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    [RequireComponent(typeof(Animator))]
    public class UiButtonTestScript : MonoBehaviour
    {
        [SerializeField]
        private string clickTriggerName = "Click";

        #region Unity lifecycle

        private void Start()
        {
            this.GetComponent<Button>().onClick.AddListener(this.OnClicked);
        }

        #endregion

        #region For designers

        private void OnClicked()
        {
            this.GetComponent<Animator>().SetTrigger(this.clickTriggerName);
        }

        #endregion
    }
}
