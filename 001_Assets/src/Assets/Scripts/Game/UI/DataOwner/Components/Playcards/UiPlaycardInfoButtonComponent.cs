/*
 * Opens playcard info when its button is clicked, using the bound playcard entity when there is
 * one and its template otherwise.
 */
namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards
{
    using Assets.Scripts.Game.Sound;
    using Assets.Scripts.Game.UI.DataOwner.Owners;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Button))]
    public class UiPlaycardInfoButtonComponent : UiDataOwnerComponent
    {
        public override void Start()
        {
            base.Start();
            // The listener is added in Start, which runs once per component.
            this.GetComponent<Button>().onClick.AddListener(this.OnClicked);
        }

        private void OnClicked()
        {
            var dataOwner = this.DataOwner as UiPlaycardDataOwner;
            if (dataOwner == null)
            {
                return;
            }

            // An entity takes precedence over the template; with neither, the click does nothing
            // and plays no sound.
            if (dataOwner.Entity != null)
            {
                SoundManager.PlayUiSound(UiSound.ItemInfoButton);
                dataOwner.Canvas.UiManager.ShowPlaycardInfo(dataOwner.Entity);
            }
            else if (dataOwner.PlaycardTemplate != null)
            {
                SoundManager.PlayUiSound(UiSound.ItemInfoButton);
                dataOwner.Canvas.UiManager.ShowPlaycardInfo(dataOwner.PlaycardTemplate);
            }
        }
    }
}
