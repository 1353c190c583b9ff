/*
 * Talent list for the playcard held in the static playCardEntity, which Initialize reads
 * immediately. Each fill reuses pooled rows. It lists learned talents with a forget button, then
 * talent-training processes involving this playcard, then blank rows until there are five.
 * Forgetting opens a confirm popup whose Yes button runs a ForgetTalentCommand if its condition
 * passes. Talent gained, lost and training-started events rebuild the list.
 */
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Items;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using UnityEngine;
using BuyButton = Assets.Scripts.Game.UI.Common.Buttons.BuyButton;

namespace Assets.Scripts.Game.UI.Canvases
{
	[UiResource("Talents/UiTalents")]
	[UiTopPanelDisabled]
	public class UiTalents : UiCanvas
	{
		[SerializeField] private UiPlaycardTalent uiPlaycardTalent;
		private UiPool<UiPlaycardTalent> itemsPool;
		/// <summary>
		/// Static and shared by all instances; it must be assigned before the canvas is created.
		/// </summary>
		public static Entity playCardEntity;

		public override void Initialize()
		{
			base.Initialize();
			itemsPool = new UiPool<UiPlaycardTalent>(uiPlaycardTalent, false);
			FillTalents();
		}

		private void FillTalents()
		{
			// Returns every pooled row so each refill starts from the first element again.
			itemsPool.Reset();
			var playcard = GameWorld.Strategy.Items.GetPlaycard(playCardEntity);
			var templates = playcard.TalentTemplateIds;
			// Keeps only TalentTraining processes whose involved item ids include this playcard's
			// id.
			var processes = GameWorld.Strategy.Processes.List(ProcessType.TalentTraining).Select(p => p.GetComponent<ProcessComponent>()).Where(p => p.InvolvedItemIds.Contains(playcard.Id));

			foreach (var forgo in templates)
			{
				var pool = itemsPool.GetNextElement();
				// Copied into a local captured by the row's click handler, so each row forgets its
				// own talent.
				string talentTemplateId = forgo;
				pool.ItemDataOwner.ItemTemplate = GameData.GetItemTemplate(talentTemplateId);
				pool.ForgoButtonComponent.gameObject.Enable();
				// Rows are reused between fills, so old handlers are cleared to stop stale talent
				// ids from firing too.
				pool.ForgoButtonComponent.OnClick.RemoveAllListeners();
				pool.ForgoButtonComponent.OnClick.AddListener(() => ForgotTalent(talentTemplateId));
				// Clears any process left on a reused row by an earlier fill.
				pool.ProcessDataOwner.ProcessComponent = null;
			
			}

			foreach (var process in processes)
			{
				var uiPlaycardTalent = itemsPool.GetNextElement();
				// The talent being trained comes from the process's "TemplateId" parameter. It is
				// not learned yet, so the forget button is hidden.
				uiPlaycardTalent.ItemDataOwner.ItemTemplate = GameData.GetItemTemplate((string) process.Parameters["TemplateId"]);
				uiPlaycardTalent.ForgoButtonComponent.gameObject.Disable();
				uiPlaycardTalent.ProcessDataOwner.ProcessComponent = process;
			}

			// Pads with empty rows up to five; if five or more rows are already filled, nothing is
			// added.
			while (itemsPool.ActiveElementsCount < 5)
			{
				var uiPlaycardTalent = itemsPool.GetNextElement();
				uiPlaycardTalent.ItemDataOwner.Entity = null;
				uiPlaycardTalent.ProcessDataOwner.ProcessComponent = null;
				uiPlaycardTalent.ForgoButtonComponent.gameObject.Disable();
			}
		}

		private void ForgotTalent(string talentId)
		{
			SoundManager.PlayUiSound(UiSound.TalentForgetButton);
			
			// Built before the popup so the Yes handler runs this exact command.
			var cmd = new ForgetTalentCommand
			{
				TalentTemplateId = talentId,
				PlaycardItemId = GetPlaycardId()
			};

			var uiConfirm = UiCanvasManager.FindCanvas<UiConfirm>();
			// If a confirm popup is already open, the click only plays the sound.
			if (uiConfirm == null)
			{
				var confirm = UiCanvasManager.GetOrCreatePopup<UiConfirm>();
				confirm.DisableBackGroundButton();
				confirm.Title = StrategyGameInstance.GameData.LocalizationStrings.TalantForgetPopUpTitle();
				confirm.Message = StrategyGameInstance.GameData.LocalizationStrings.TalantForgetPopUpDescription();
				confirm.AddTextButton(BuyButton.UiButtonStyleEnum.Red, StrategyGameInstance.GameData.LocalizationStrings.TalantForgetPopUpButtonNo(), () => { }, UiSound.CancelButton, false);
				confirm.AddTextButton(BuyButton.UiButtonStyleEnum.Green, StrategyGameInstance.GameData.LocalizationStrings.TalantForgetPopUpButtonYes(), () =>
				{
					// The condition is checked again at confirm time, since state may have changed
					// while the popup was open.
					if (cmd.GetCondition().CheckFast(StrategyGameInstance))
					{
						StrategyGameInstance.CommandProcessor.Execute(cmd);
					}
				}, UiSound.OkButton, false);
			}
		}

		public override void OnEvent(IEvent eventObject)
		{
			base.OnEvent(eventObject);
            // These events change the learned talents or the training processes, so the whole list
            // is rebuilt.
            if (eventObject is PlaycardLostTalentEvent || eventObject is PlaycardGotTalentEvent || eventObject is TalentTrainingProcessStartedEvent)
			{
				FillTalents();
			}
		}

		public void OnAddButtonPressed()
		{
			SoundManager.PlayUiSound(UiSound.TalentsAddButton);
			UiCanvasManager.GetOrCreatePopup<UiTalentsLearn>();
		}

		public int GetPlaycardId()
		{
			return GetPlaycard().Id;
		}

		public PlaycardComponent GetPlaycard()
		{
			return GameWorld.Strategy.Items.GetPlaycard(playCardEntity);
		}
	}
}
