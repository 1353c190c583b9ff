/*
 * Binds a UiButtonData to a button, setting its label and replacing its click action, so it can
 * serve as a pooled element through IUiDataAccepter.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    public class UiTextButton : MonoBehaviour, IUiDataAccepter
    {
        [SerializeField]
        private Text textComponent;

        public IUiData Data { get; private set; }

        /// <summary>
        /// Looked up on each access; RequireComponent keeps the Button present.
        /// </summary>
        private Button Button
        {
            get { return this.GetComponent<Button>(); }
        }

        public void SetListener(UnityAction action)
        {
            // Clearing first keeps repeated SetData calls from stacking old actions; a null action
            // leaves the button with no listener.
            this.Button.onClick.RemoveAllListeners();
            if (action != null)
            {
                this.Button.onClick.AddListener(action);
            }
        }

        public void SetInteractable(bool interactable)
        {
            this.Button.interactable = interactable;
        }

        public void SetData(IUiData data)
        {
            this.Data = data;
            // Any other IUiData type throws InvalidCastException here.
            var buttonData = (UiButtonData)data;
            this.textComponent.text = buttonData.Text;
            this.SetListener(buttonData.Action);
        }

        public void ManualUpdate()
        {
        }
    }
}
