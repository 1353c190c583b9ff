/*
 * Shows details of one status effect. SetStatusEffect loads its icon, tints it when game data has
 * an entry for the effect, and hands the effect's name string to the name, description and type
 * components. The close button plays the cancel sound and destroys the pop-up.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common.Canvas;
using Game.UI.DataOwner.Components.Abilities;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

[UiResource("Battle/UiStatusPopUp")]
[UiTopPanelDisabled]
[UiBackButtonDisabled]
public class UiStatusPopUp : UiCanvas
{
    [SerializeField] private Button closeButton;

    [SerializeField] private Image icon;

    [SerializeField] private UiStatusNameComponent nameComponent;

    [SerializeField] private UiStatusDescriptionComponent descriptionComponent;

    [SerializeField] private UiStatusTypeTextComponent typeComponent;

    public override void Initialize()
    {
        base.Initialize();
        closeButton.onClick.AddListener(OnCancelClicked);
    }

    public void SetStatusEffect(Evrino.MadDogs.GameParameters.EffectStatus statusEffect)
    {
        icon.sprite = UiResourcesHelper.LoadStatusEffectIcon(statusEffect);
        if (StrategyGameInstance.GameData.HasStatusEffects(statusEffect.ToString()))
        {
            var status = StrategyGameInstance.GameData.GetStatusEffects(statusEffect.ToString());

            // A KindOfStatus of zero or below gets the hit-points colour and anything above gets
            // the money colour; without a game data entry the icon keeps its current colour.
            icon.color = status.KindOfStatus <= 0
                ? UiColor.HitPointsColor
                : UiColor.MoneyColor;
        }
        nameComponent.OnDataUpdated(StrategyGameInstance.GameData, statusEffect.ToString());
        descriptionComponent.OnDataUpdated(StrategyGameInstance.GameData, statusEffect.ToString());
        typeComponent.OnDataUpdated(StrategyGameInstance.GameData, statusEffect.ToString());
    }

    private void OnCancelClicked()
    {
        SoundManager.PlayUiSound(UiSound.CancelButton);
        Destroy();
    }
}
