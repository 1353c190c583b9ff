/*
 * Shows one VIP store offer. SetData stores the store, the offer and the game world, picks which
 * parts of the element are visible from the offer's state, and fills the price and length labels.
 * The buy button passes the stored offer to the store's BuyPressed. Whatever the state, Update
 * refreshes the premium countdown label about once a second from the player's premium expiration
 * time and the world clock.
 */
namespace Game.UI.VipStore
{
    using Assets.Scripts.Game.UI.Common;

    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.Game.Helpers.Strategy;

    using Game.UI.Canvases;

    using UnityEngine;
    using UnityEngine.UI;

    public class VipStorePriceElement : MonoBehaviour
    {
        /// <summary>
        /// Seconds between countdown refreshes.
        /// </summary>
        private const float WaitTime = 1f;

        public Transform Price;

        public Transform Length;

        public Transform ActiveTimer;

        public Button BuyButton;

        public Text PriceLabel;

        public Text LengthLabel;

        public Text TimerLabel;

        private UiVipStore uiVipStore;

        private VipStorePriceElementData vipStorePriceElementData;

        private GameWorld gameWorld;

        /// <summary>
        /// Starts at 0, so the first Update refreshes the countdown at once.
        /// </summary>
        private float currentWaitingTime;

        public void SetData(UiVipStore vipStore, VipStorePriceElementData data, GameWorld world)
        {
            if (data == null)
            {
                // With null data nothing is stored or changed, so the element keeps showing its
                // previous offer.
                Debug.LogError("SetData data is null!");
                return;
            }

            this.gameWorld = world;
            this.uiVipStore = vipStore;
            this.vipStorePriceElementData = data;

            switch (data.ActiveState)
            {
                case VipStorePriceElementData.State.Active:
                    Price.gameObject.Enable();
                    this.BuyButton.interactable = true;
                    this.Length.gameObject.Enable();
                    this.ActiveTimer.gameObject.Disable();
                    break;

                case VipStorePriceElementData.State.InActive:
                    Price.gameObject.Disable();
                    this.BuyButton.interactable = false;
                    this.Length.gameObject.Disable();
                    this.ActiveTimer.gameObject.Disable();
                    break;

                // Only the timer is shown; the buy button keeps whatever interactable state it
                // had.
                case VipStorePriceElementData.State.TimerIsActive:
                    Price.gameObject.Disable();
                    this.Length.gameObject.Disable();
                    this.ActiveTimer.gameObject.Enable();
                    break;
            }

            // The labels are filled in every state, even while their containers are hidden.
            this.SetPrice(data.Price);
            this.SetLength(data.Length);
        }

        private void SetPrice(int value)
        {
            this.PriceLabel.text = value.ToString();
        }

        private void SetLength(string value)
        {
            this.LengthLabel.text = value;
        }

        private void Start()
        {
            this.BuyButton.onClick.AddListener(this.BuyButtonPressed);
        }

        private void Update()
        {
            // Counts down by frame time and refreshes on reaching zero. The wait then restarts at
            // a full second, so any time left below zero is dropped.
            if (this.currentWaitingTime <= 0f)
            {
                this.currentWaitingTime = WaitTime;
                this.UpdateTimer();
            }
            else
            {
                this.currentWaitingTime -= Time.deltaTime;
            }
        }

        private void BuyButtonPressed()
        {
            this.uiVipStore.BuyPressed(this.vipStorePriceElementData);
        }

        private void UpdateTimer()
        {
            // Uses the world given to SetData; the countdown is the player's PremiumExpirationTime
            // minus the world time, both in ticks.
            PlayerHelper playerHelper = this.gameWorld.Strategy.Player;
            PlayerComponent playerComponent = playerHelper.GetPlayer();
            System.TimeSpan currTime = this.gameWorld.Time.Span;

            System.TimeSpan timer = System.TimeSpan.FromTicks(playerComponent.PremiumExpirationTime - currTime.Ticks);
            // Once the time has run out, the label keeps its last text. From one day up it shows
            // days.hours.minutes, otherwise hours.minutes.seconds, without zero padding: 1 day 3 h
            // 5 min shows 1.3.5, and 2 h 4 min 9 s shows 2.4.9.
            if (timer.TotalSeconds > 0)
            {
                if (timer.Days > 0)
                {
                    this.TimerLabel.text = string.Format("{0}.{1}.{2}", timer.Days, timer.Hours, timer.Minutes);
                }
                else
                {
                    this.TimerLabel.text = string.Format("{0}.{1}.{2}", timer.Hours, timer.Minutes, timer.Seconds);
                }
            }
        }
    }
}
