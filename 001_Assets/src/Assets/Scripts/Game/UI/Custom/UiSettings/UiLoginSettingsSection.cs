/*
 * Switches a login settings panel between three states. At first it shows game center and the
 * MadDogs button, then the MadDogs login section alone, and after login game center plus a sync
 * control. Start sets the first state and wires the buttons, and the two click handlers move the
 * panel forward.
 */
using Assets.Scripts.Game.UI.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Custom.UiSettings
{
    public class UiLoginSettingsSection : MonoBehaviour
    {
        [SerializeField]
        private GameObject gameCenterGameObject;
        [SerializeField]
        private GameObject madDogsButtonGameObject;
        [SerializeField]
        private GameObject madDogsLoginSectionGameObject;
        [SerializeField] private GameObject syncGameObject;

        [SerializeField]
        private Button gameCenterButton;
        [SerializeField]
        private Button madDogsButtonButton;
        [SerializeField]
        private Button madDogsLoginButton;
        [SerializeField] private Button syncButton;

        /// <summary>
        /// Defaults to a no-op so the sync button always has a listener. Start registers whatever
        /// delegate instance is held at that moment, so a replacement must be assigned before Start
        /// runs.
        /// </summary>
        public UnityAction OnSyncPressed = () => { };

        public void Start()
        {
            gameCenterGameObject.Enable();
            gameCenterButton.interactable = gameCenterButton.interactable;

            madDogsButtonGameObject.Enable();
            madDogsLoginSectionGameObject.Disable();
            syncGameObject.Disable();

            madDogsButtonButton.onClick.AddListener(OnMadDogsClicked);
            madDogsLoginButton.onClick.AddListener(OnLoginClicked);
            syncButton.onClick.AddListener(OnSyncPressed);
        }

        private void OnMadDogsClicked()
        {
            gameCenterGameObject.Disable();
            madDogsButtonGameObject.Disable();
            madDogsLoginSectionGameObject.Enable();
        }

        private void OnLoginClicked()
        {
            madDogsLoginSectionGameObject.Disable();
            gameCenterGameObject.Enable();
            syncGameObject.Enable();
        }
    }
}
