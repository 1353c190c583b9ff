/*
 * Wraps a Unity Button with a color style picked by enum and a status, and recolors the content
 * and background when interactability, style or status changes. Button clicks are forwarded to the
 * public OnClick event through the virtual OnButtonClicked, so subclasses can stop or redirect a
 * click. The style object is resolved lazily from ButtonStyle inside UpdateVisualization, so the
 * first draw in Start uses the value set in the inspector.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.BuyButton
{
    using Assets.Scripts.Game.Attributes;
    using Assets.Scripts.Game.UI.Common.Buttons.Styles;
    using Assets.Scripts.Game.UI.DataOwner.Components.ShopLots;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    [UiResource("Components/TextButton")]
    public class UiButtonComponent : UiCanvasElement
    {
        [SerializeField]
        private Image backImage;

        [SerializeField]
        private UiButtonContent content;

        [SerializeField]
        protected UiButtonStyleEnum ButtonStyle;

        private UiButtonComponentStyle style;

        private UiBuyButtonStatus status;

        /// <summary>
        /// Kept apart from Button.onClick: listeners added here run only when OnButtonClicked lets
        /// the click through.
        /// </summary>
        public readonly Button.ButtonClickedEvent OnClick = new Button.ButtonClickedEvent();

        public bool Interactable
        {
            get
            {
                return this.GetComponent<Button>().interactable;
            }

            set
            {
                this.GetComponent<Button>().interactable = value;
                this.OnInteractableUpdated();
            }
        }

        /// <summary>
        /// Virtual so that subclasses can also refresh their own parts, such as price entries, when
        /// interactability changes.
        /// </summary>
        protected virtual void OnInteractableUpdated()
        {
            this.UpdateVisualization();
        }

        public string Text
        {
            get
            {
                return this.content.Text;
            }

            set
            {
                this.content.Text = value;
            }
        }

        public Sprite Icon
        {
            get
            {
                return this.content.Icon;
            }

            set
            {
                this.content.Icon = value;
            }
        }

        /// <summary>
        /// Adds the forwarding listener in Start, so a click before Start does not reach OnClick.
        /// </summary>
        public virtual void Start()
        {
            this.UpdateVisualization();

            this.GetComponent<Button>().onClick.AddListener(this.OnButtonClicked);
        }

        protected virtual void OnButtonClicked()
        {
            this.OnClick.Invoke();
        }

        public virtual void SetStyle(UiButtonStyleEnum uiButtonStyleEnum)
        {
            this.ButtonStyle = uiButtonStyleEnum;
            this.UpdateStyle();
            this.UpdateVisualization();
        }

        private void UpdateStyle()
        {
            this.style = UiButtonComponentStyle.GetStyle(this.ButtonStyle);
        }

        /// <summary>
        /// Disabled is ignored here and leaves the previous status in place; the disabled look
        /// comes only from Interactable being false.
        /// </summary>
        public virtual void SetStatus(UiBuyButtonStatus newStatus)
        {
            if (newStatus == UiBuyButtonStatus.Disabled)
            {
                return;
            }

            this.status = newStatus;
            this.UpdateVisualization();
        }

        private void UpdateVisualization()
        {
            // The style is resolved on first use; if GetStyle returns null, nothing is recolored.
            if (this.style == null)
            {
                this.UpdateStyle();
            }

            if (this.style == null)
            {
                return;
            }

            // Non-interactable overrides the stored status: with status Ok and Interactable false,
            // both text and background get the Disabled colors.
            var textStatus = !this.Interactable ? UiBuyButtonStatus.Disabled : this.status;
            this.style.TextStyle.UpdateStatus(this.content, textStatus);

            var backStatus = !this.Interactable ? UiBuyButtonStatus.Disabled : this.status;
            this.style.BackStyle.UpdateStatus(this.backImage, backStatus);
        }
    }
}
