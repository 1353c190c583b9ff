/*
 * Drives a city map case widget. ChangeState switches between a waiting and a collecting look and
 * prints the stars required. ShowPopUp shows a pop-up that hides itself three seconds later.
 */
namespace Game.UI.Helpers
{
    using System.Collections;
    using Assets.Scripts.Game.UI;
    using Assets.Scripts.Game.UI.Common;
    using Evrino.MadDogs.GameParameters;
    using UnityEngine;
    using UnityEngine.UI;

    public class UiCityMapCasePopUpHelper : MonoBehaviour
    {
        private const float PopUpSeconds = 3f;

        [SerializeField]
        private GameObject popUp;

        [SerializeField]
        private GameObject waitingState;

        [SerializeField]
        private GameObject collectingState;

        [SerializeField]
        private Text starsRequiredText;

        private Coroutine hideCoroutine;

        public void ChangeState(bool isWaiting, int starsRequired, GameData gameData)
        {
            this.waitingState.SetActiveFast(isWaiting);
            this.collectingState.SetActiveFast(!isWaiting);
            this.starsRequiredText.text = starsRequired.ToString();
        }

        public void ShowPopUp(UiManager uiManager)
        {
            // A running hide timer is stopped first, so each call restarts the full three seconds
            // instead of letting an earlier call hide the pop-up early.
            if (this.hideCoroutine != null)
            {
                this.StopCoroutine(this.hideCoroutine);
            }

            this.popUp.Enable();
            this.hideCoroutine = this.StartCoroutine(this.HideLater());
        }

        private IEnumerator HideLater()
        {
            yield return new WaitForSeconds(PopUpSeconds);
            this.popUp.Disable();
            // Clearing the handle marks that no timer is pending for the next ShowPopUp.
            this.hideCoroutine = null;
        }
    }
}
