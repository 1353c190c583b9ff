/*
 * Runs the slot machine screen. A roll event blocks the top panel and spins all three reels to one
 * shared picture index chosen by the reward. When the third reel finishes, the reward pop-up is
 * shown and the top panel is unblocked. Button visibility is refreshed once per second from
 * hasFreeSpins.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs.Game.Events;
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Game.UI.Canvases.Casino
{
    [UiResource("Casino/UiCasino")]
    public class UiCasino : UiCanvas
    {
        [SerializeField] private Button spinFreeButton;

        [SerializeField] private UiButtonComponent spinPayedButton;

        [SerializeField] private UiLabel timerLabel;

        [SerializeField] private UiCasinoSlot slot1;

        [SerializeField] private UiCasinoSlot slot2;

        [SerializeField] private UiCasinoSlot slot3;

        private bool hasFreeSpins = false;

        private CasinoSlotMachineRollEvent evnt;

        public override void Initialize()
        {
            base.Initialize();
            // Only slot3's completion is watched, so it stands for the end of the whole spin.
            slot3.OnComplete = () => OnAnimationComplete();
            spinFreeButton.onClick.AddListener(OnSpinClicked);
            spinPayedButton.OnClick.AddListener(OnSpinClicked);
            UpdateSpinButtons();
        }

        private void UpdateSpinButtons()
        {
            // The free button and the timer label are shown in turn, so exactly one of them is
            // visible.
            spinFreeButton.gameObject.SetActiveFast(hasFreeSpins);
            spinPayedButton.gameObject.SetActiveFast(false);
            timerLabel.gameObject.SetActiveFast(!hasFreeSpins);
        }

        private void OnSpinClicked()
        {
        }

        public override void EachSecondUpdate()
        {
            base.EachSecondUpdate();
            UpdateSpinButtons();
        }

        public override void OnEvent(Evrino.MadDogs.Game.Events.IEvent eventObject)
        {
            base.OnEvent(eventObject);
            if (eventObject is CasinoSlotMachineRollEvent)
            {
                // The event is kept so OnAnimationComplete can show its reward after the reels
                // stop.
                evnt = (CasinoSlotMachineRollEvent)eventObject;
                //blockade ui
                UiManager.UiCanvasManager.TryDisableRaycastCanvas<UiTopPanel>();
                // Integer Random.Range excludes its maximum, so a Money reward lands on picture 3
                // or 4 and anything else on 0 or 1. All three reels get the same index, so they
                // line up.
                var targetPosition = evnt.RewardItemId == "Money" ? Random.Range(3, 5) : Random.Range(0, 2);
                slot1.AnimateTo(targetPosition);
                slot2.AnimateTo(targetPosition);
                slot3.AnimateTo(targetPosition);
                SoundManager.PlayUiSound(UiSound.CasinoRouletteSpinAnimation);
            }
        }

        private void OnAnimationComplete()
        {
            spinFreeButton.interactable = true;
            SoundManager.PlayUiSound(UiSound.CasinoSlotGetReward);
            UiManager.PopUpHelper.ShowReward(evnt.RewardItemId, evnt.RewardItemCount);
            // Undoes the raycast block set in OnEvent.
            UiManager.UiCanvasManager.TryEnableRaycastCanvas<UiTopPanel>();
        }
    }
}
