/*
 * Shows a two-button popup for a case capture during battle. Both buttons raise their own UI event
 * and then close the popup. The win button also sends a CaptureVictoryCommand for the player's
 * team, but only when the command's condition passes.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Events;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Tactical;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
	[UiTopPanelIgnore]
	[UiBackButtonDisabled]
	[UiResource("NotEnoughMoney/UiBattleCaseCapture")]
	public class UiBattleCaseCapture : UiCanvas
	{
		[SerializeField] private Text titleText;
		[SerializeField] private Text messageText;

		[SerializeField] private UiButtonComponent winButton;
		[SerializeField] private UiButtonComponent continueButton;

		public override void Initialize()
		{
			base.Initialize();

			winButton.OnClick.AddListener(WinClicked);
			continueButton.OnClick.AddListener(SkipClicked);
		}

		private void SkipClicked()
		{
			SoundManager.PlayUiSound(UiSound.MapMenuIconsClick);
			UiManager.RaiseUiEvent(new UiBattleCaptureSkipButtonEvent());
			Destroy();
		}
        private void WinClicked()
		{
			SoundManager.PlayUiSound(UiSound.MapMenuIconsClick);
			UiManager.RaiseUiEvent(new UiBattleCaptureCaseButtonEvent());

			var command = new CaptureVictoryCommand
			{
				Team = TacticalGameInstance.PlayerTeam
			};
			// The command runs only if its fast condition check passes; the popup closes either
			// way.
			if (command.GetCondition().CheckFast(TacticalGameInstance))
			{
				TacticalGameInstance.CommandProcessor.Execute(command);
			}
			Destroy();
		}
	}
}
