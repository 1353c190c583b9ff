/*
 * Shows the player's cases as a column of tabs, with empty slots added up to the storage capacity
 * (doubled with premium), and a card for the selected case listing each drop's quantity range.
 * Initialize loads the 3D box model, builds the reward pool and tab panel, then fills the list
 * through ShowCases. Selecting a tab runs OnCaseSelected, which rebuilds the reward labels. While
 * an opening process runs, it shows the model and plays a lock-picking ambient. Case events
 * rebuild the list or refresh it, and tutorial steps select the first tab and highlight its
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.DataOwner.Components.Cases;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Items;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using Game.UI.DataOwner.Components.Items;
using UnityEngine;

using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
	[UiResource("Cases/UiCases")]
	public class UiCases : UiCanvas
	{
		[SerializeField]
		private UiItemTab caseTab;

		[SerializeField]
		private UiCaseDataOwner card;

		[SerializeField]
		private UiServiceBackground background;

		[SerializeField]
		private ScrollRect scrollRect;


		[SerializeField]
		private UiCharacterMessage message;

		[SerializeField]
		private UiServiceCharacter character;

		private UiTabPanel<UiTab> casesPanel;


		[SerializeField]
		private UiIconLabel rewardItem;

		private UiPool<UiIconLabel> rewardItemsPool;

		private GameObject casesPref;

		private UiCasesOverride3DIcon cases3DIcon;




		public override void Initialize()
		{
			base.Initialize();
			// The model is instantiated without a parent, so it sits outside this canvas and
			// Destroy has to remove it explicitly.
			GameObject loadingObj = UiResourcesHelper.Load<GameObject>(@"3DObjects/Cases/Cases_box_cracking");
			casesPref = UnityEngine.Object.Instantiate(loadingObj);
			cases3DIcon = casesPref.GetComponent<UiCasesOverride3DIcon>();

			rewardItemsPool = new UiPool<UiIconLabel>(rewardItem, false);

			casesPanel = new UiTabPanel<UiTab>(caseTab, true);
			// Selection drives the card and rewards; a click only plays a sound.
			casesPanel.OnTabSelected = OnCaseSelected;
			casesPanel.OnClick.AddListener(OnCaseClicked);

			ShowCases();
		}

		private void OnCaseClicked()
		{
			SoundManager.PlayUiSound(UiSound.ShopItemChoise);
		}

		private void OnCaseSelected(IUiData data)
		{
			// Null data comes from an empty or cleared slot: selection is dropped and the card
			// hidden.
			if (data == null)
			{
				casesPanel.DropSelection();
				if (card.gameObject != null)
					card.gameObject.Disable();
				return;
			}

			UiItemData uiData = data as UiItemData;

			card.Entity = uiData.Entity;

			// Without an item component there is nothing to show rewards or a model for, so the
			// previous labels stay as they were.
			if (card.ItemComponent == null)
				return;

			// Reset lets the pooled labels from the last selection be reused, so each selection
			// shows only its own drops.
			rewardItemsPool.Reset();
			foreach (CaseDropSlot drop in card.CaseTemplate.DropSlots)
			{
				if (drop == null)
					throw new ArgumentNullException("drop in caseTemplate.DropSlots is null");

				// Talent drops are left out entirely while talents are not available to the
				// player.
				if (drop.Type == CaseDropType.Talent &&
					!UiTalentsHelper.IsTalentsAvailable(GameData, GameWorld))
				{
					continue;
				}

				UiIconLabel reward = rewardItemsPool.GetNextElement();
				reward.Sprite = UiContentIcons.LoadIcon(drop.Type);

				// Each bound is split into parts, halving the remainder until the last variation
				// or a remainder of 1, and each part counts as its value plus one. For example,
				// min 4, max 10 and Variationality 2 give parts 2+2 → 3+3=6 and 5+5 → 6+6=12,
				// shown as "6 - 12".
				if (drop.Variationality != null)
				{
					int min = drop.QuantityMin;
					int minSum = 0;
					int max = drop.QuantityMax;
					int maxSum = 0;
					for (int i = 0; i < drop.Variationality && min > 0; i++)
					{
						int minPart = (i == drop.Variationality - 1 || min == 1 ? min : min / 2);

						minSum += minPart + 1;
						min -= minPart;
					}

					for (int j = 0; j < drop.Variationality && max > 0; j++)
					{
						int maxPart = (j == drop.Variationality - 1 || max == 1 ? max : max / 2);

						maxSum += maxPart + 1;
						max -= maxPart;
					}

					// Equal sums collapse into a single number instead of a range.
					reward.Text = (maxSum == minSum ? maxSum.ToString() : minSum + " - " + maxSum);
				}
				else
				{
					if (drop.QuantityMin == drop.QuantityMax)
					{
						reward.Text = drop.QuantityMax.ToString();
					}
					else
					{
						reward.Text = drop.QuantityMin + " - " + drop.QuantityMax;
					}
				}
			}
			cases3DIcon.UpdateIcon(card);

			// A process component means the case is being opened, so the cracking model replaces
			// the background.
			bool showLoader = card.ProcessComponent != null;

			// The ambient is stopped first, so reselecting or refreshing never leaves a second
			// lock-picking loop playing.
			SoundManager.GetPlayer<AmbientPlayer>().StopAndDestroy(SoundAmbients.UiCasesLockPicking.ToString());
			if (showLoader)
			{
				SoundManager.GetPlayer<AmbientPlayer>().Play(SoundAmbients.UiCasesLockPicking.ToString());

			}

			casesPref.gameObject.SetActiveFast(showLoader);
			background.gameObject.SetActiveFast(!showLoader);
		}

		private void ShowCases()
		{
			var cases = GameWorld.Strategy.Items.List()
				.Where(e => GameData.GetItemTemplate(e.GetComponent<ItemComponent>().TemplateId).Type == ItemType.Case)
				.ToList();

			List<Evrino.MadDogs.Artemis.Entity> list = new List<Evrino.MadDogs.Artemis.Entity>();
			// Outside the tutorial the first Daily case goes at the top; if there is none, a null
			// empty slot takes its place.
			if (!UiTutorial.IsTutorial)
				list.Add(cases.FirstOrDefault(e => GameData.GetCaseTemplate(e.GetComponent<ItemComponent>().TemplateId).Kind == CaseKind.Daily));

			list.AddRange(cases.Where(e =>
			{
				CaseKind kind = GameData.GetCaseTemplate(e.GetComponent<ItemComponent>().TemplateId).Kind;
				return kind != CaseKind.Daily;
			}));

			bool hasPremium = GameWorld.Strategy.Player.HasPremium;

			// Padding with nulls fills the grid with empty slots. For example, a capacity of 4
			// gives 4 slots, or 8 with premium.
			while (list.Count < GameData.Global.CaseStorageCapacity * (!hasPremium ? 1 : 2))
			{
				list.Add(null);
			}

			list = list.ToList();


			casesPanel.SetData(list.Select(e => new UiItemData { Entity = e }).Cast<IUiData>(), true);
			scrollRect.verticalNormalizedPosition = 1.0f;
			foreach (var tab in casesPanel.TabPool.GetAllElements())
			{
				// Empty padding slots cannot be clicked.
				tab.interactable = tab.Data != null && (tab.Data as UiItemData).Entity != null;
			}

			// If even the first slot cannot be selected, the card is hidden.
			if (!casesPanel.TrySetSelection(0))
			{
				if (card.gameObject != null)
					card.gameObject.Disable();
			}

			// The stored city case index is reselected when possible, falling back to the first
			// slot.
			int currect = UiManager.GetCurrectCityCase();
			if (currect != 0 || currect < cases.Count)
			{
				if (casesPanel.TrySetSelection(UiManager.GetCurrectCityCase()))
					return;

				if (casesPanel.TrySetSelection(0))
					return;

				if (card.gameObject != null)
					card.gameObject.Disable();
			}
		}

		public override void OnEvent(Evrino.MadDogs.Game.Events.IEvent eventObject)
		{
			base.OnEvent(eventObject);

			// After an opening, the stored index returns to 0 and the list is rebuilt before the
			// reward popup appears.
			if (eventObject is CaseWasOpenedEvent)
			{
				CaseWasOpenedEvent e = (CaseWasOpenedEvent)eventObject;
				CaseTemplate kind = GameData.GetCaseTemplate(e.CaseTemplateId);
				if (kind.Kind == CaseKind.Daily)
				{
					UiManager.TryStartDailyCase();

				}
				UiManager.SetCurrectCityCase(0);
				ShowCases();
				UiManager.PopUpHelper.ShowReward(e.Content);
			}
			else if (eventObject is CaseOpeningProcessStartedEvent
				|| eventObject is ProcessBoostedEvent)
			{
				// Every tab and the card redraw their data, then the selected case is re-run so
				// the model and ambient follow the new process state.
				foreach (UiItemTab tab in casesPanel.GetTabs())
				{
					tab.DataOwner.OnDataUpdated();
					card.OnDataUpdated();
				}
				if (casesPanel.GetSelectedTab() != null)
				{
					OnCaseSelected(casesPanel.GetSelectedTab().Data);
				}
				if (UiTutorial.IsTutorial && eventObject is ProcessBoostedEvent)
				{
					var e = (ProcessBoostedEvent)eventObject;

					// Once the tutorial case opening is boosted, the message is hidden and the
					// character loses its Canvas and GraphicRaycaster components.
					if (e.ProcessType == ProcessType.CaseOpening)
					{
						message.gameObject.Disable();
						character.gameObject.DestroyComponentSafely<GraphicRaycaster>();
						character.gameObject.DestroyComponentSafely<Canvas>();
					}
				}
			}
		}

		public override void Destroy()
		{
			base.Destroy();
			// The model is removed at once, because base.Destroy does not reach the separately
			// instantiated object.
			UnityEngine.Object.DestroyImmediate(casesPref);
		}


		public override void ShowTutorial(TutorialStep step)
		{
			// The first tab is the tutorial's target case and is kept visible through
			// WrapElementsToCanvas.
			GameObject caseTabObj = casesPanel.GetTabs().First().gameObject;
			if (step == TutorialStep.CaseUnlock || step == TutorialStep.CaseUnlock2)
			{
				GameObject btn = GetComponentInChildren<UiCaseOpenButtonComponent>(true).gameObject;
				if (step == TutorialStep.CaseUnlock)
				{
					message.gameObject.Enable();
					message.ShowMessage(GameData.GetDialogues("CaseUnlockMessage"));
					// The unlock message is hidden as soon as the open button is pressed.
					btn.GetComponent<Button>().onClick.AddListener(() => message.gameObject.Disable());
				}


				casesPanel.SetSelection(0);
				Highlight(btn);
				WrapElementsToCanvas(card.gameObject, character.gameObject, caseTabObj);

			}
			else if (step == TutorialStep.CaseGet)
			{
				casesPanel.SetSelection(0);

				GameObject btn = GetComponentInChildren<UiCaseFinishProcessButtonComponent>(true).gameObject;
				Highlight(btn);
				WrapElementsToCanvas(card.gameObject, caseTabObj);

			}
			else if (step == TutorialStep.CaseBoost)
			{
				if (GameData.FindDialogues(step.ToString()) != null)
				{
					message.gameObject.Enable();
					message.ShowMessage(GameData.GetDialogues(step.ToString()));
				}

				GameObject btn = GetComponentInChildren<UiCaseFinishProcessButtonComponent>(true).gameObject;
				Highlight(btn);

				GameObject btnBoost = GetComponentInChildren<UiCaseBoostButtonComponent>(true).gameObject;
				Highlight(btnBoost);

				WrapElementsToCanvas(card.gameObject, btnBoost, caseTabObj, character.gameObject);
			}
			else
			{
				// Steps not handled here go to the base canvas and leave no tab selected.
				base.ShowTutorial(step);
				casesPanel.DropSelection();
			}
		}
	}
}
