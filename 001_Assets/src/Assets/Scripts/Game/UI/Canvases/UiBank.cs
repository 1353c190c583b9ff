/*
 * Shows the bank canvas, a three-tab store that pages through gold packages, money lots or drop
 * cases one at a time. Selecting a tab sets the current item type and rebuilds the list: the gold
 * tab reads purchase packages from game data, and the shop tabs read lots on sale from the
 * strategy shop. After that, FillPage draws the current lot and its neighbour previews. A gold
 * purchase starts a cooldown that Update counts down. The purchase callback restores the top panel
 * and plays a success or failure sound. OnEvent shows reward popups for opened cases or money
 * gains.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;
using Log = Assets.Scripts.Game.UI.Common.Log;

namespace Assets.Scripts.Game.UI.Canvases
{
	[UiResource("Bank/UiBank")]
    public class UiBank : UiCanvas
    {
	    /// <summary>
	    /// Seconds that StartBuyGoldTimer puts on goldBuyTimer; Update counts it down and makes
	    /// goldBuyButton interactable again once it reaches zero.
	    /// </summary>
	    private const float GoldBuyWaitTime = 3f; //the time between two gold pacages purchase
        [SerializeField] private GameObject goldGameObject;
        [SerializeField] private GameObject itemGameObject;
        [SerializeField] private GameObject caseGameObject;
        [SerializeField] private Image goldImage;
        [SerializeField] private Text goldName;
        [SerializeField] private Text goldCount;
        [SerializeField] private Text goldPrice;
        [SerializeField] private Button goldBuyButton;
        [SerializeField] private UiIconSimpleTab simpleTab;
        [SerializeField] private UiShopLotDataOwner shopLotDataOwner;
        [SerializeField] private Button leftButton;
        [SerializeField] private Button rightButton;
		
        [SerializeField] private Image nextImage;
        [SerializeField] private Image prevImage;
        [SerializeField] private UiIconLabel rewardItem;
		
		/// <summary>
		/// Set by OnApplicationFocus; OnBuyClicked ignores taps while this is false.
		/// </summary>
		private bool gameInFocus = true;

        private UiPool<UiIconLabel> rewardItemsPool;
        
        private UiTabPanel<UiTab> simpleTabPanel;
        
        private ItemType currentType;
        /// <summary>
        /// Index of the lot on screen; FillPage clamps it to the range 0..maxPages.
        /// </summary>
        private int currentPage;
        /// <summary>
        /// Fixed at 5 on the gold tab; on shop tabs it is the lot count minus one, so a single lot
        /// gives 0 and UpdateButtons hides both arrows.
        /// </summary>
        private int maxPages;
        
        /// <summary>
        /// Holds a deferred LINQ query, so each Skip or Count call enumerates the shop lots again.
        /// </summary>
        private IEnumerable<ShopLot> lots; 
        private List<Evrino.MadDogs.GameParameters.Purchases> goldLots;


        private float goldBuyTimer;

        [NonSerialized]
        public static UiTabIconType Currency = UiTabIconType.Gold;

        public override void Initialize()
        {
            base.Initialize();

            leftButton.onClick.AddListener(OnClickLeftArrow);
            rightButton.onClick.AddListener(OnClickRightArrow);

            rewardItemsPool = new UiPool<UiIconLabel>(rewardItem, false);
            simpleTabPanel = new UiTabPanel<UiTab>(simpleTab, false);
            // OnTabSelected switches the whole view for the chosen tab, while the OnClick listener
            // only plays a sound.
            simpleTabPanel.OnTabSelected = OnTabSelected;
            simpleTabPanel.OnClick.AddListener(OnCategoryClicked);
            simpleTabPanel.SetData(new List<IUiData>
            {
                new UiIconSimpleTabData { Id = "gold", IconPath = "Icons/Items/Gold_2_small"},
                new UiIconSimpleTabData { Id = "money", IconPath = "Icons/Items/Money_small"},
                new UiIconSimpleTabData { Id = "case", IconPath = "Icons/Items/CaseCommon_small"},
            });

            // Selecting a tab here calls OnTabSelected, which fills page 0, so the bank has
            // content as soon as Initialize returns.
            UpdateBank();
        }

        private void Update()
        {
            // The button stays locked until the timer runs out; the else branch writes
            // interactable only when it is still false.
            if (goldBuyTimer > 0f)
            {
                goldBuyTimer -= Time.deltaTime;
            }
            else
            {
                if (!goldBuyButton.interactable)
                {
                    goldBuyButton.interactable = true;
                }
            }
        }

        public void UpdateBank()
        {
            // Gold opens tab 0 and any other currency opens tab 1 (money); the case tab is reached
            // only by clicking it.
            simpleTabPanel.TrySetSelection(Currency == UiTabIconType.Gold ? 0 : 1);
        }

        private void OnClickRightArrow()
        {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
	        FillPage(currentPage + 1);
        }

        private void OnClickLeftArrow()
        {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
	        FillPage(currentPage - 1);
        }
        
        private void OnCategoryClicked()
        {
            SoundManager.PlayUiSound(UiSound.ShopItemChoise);
        }
        
        private void OnTabSelected(IUiData data)
        {
	        switch (data.Id)
	        {
				case "money":
					ShowShop(ItemType.Player); 
					break;
				case "gold":
					ShowGold();
					break;
				case "case":
					ShowShop(ItemType.DropCase);
					break;
	        }
		}

	    private void ShowGold()
	    {
		    currentType = ItemType.Gold;
	        goldGameObject.gameObject.Enable();
	        shopLotDataOwner.gameObject.Disable();
		    maxPages = 5;
		    // Only purchases whose item id is "RealMoney" are listed as gold packages.
		    goldLots = GameData.GetPurchases(false).Where(l => l.PurchasedItem.Item.Id == "RealMoney").ToList();
		    // Subtracting quantities orders the packages from smallest to largest, so page 0 shows
		    // the smallest package.
		    goldLots.Sort((a, b) => a.PurchasedItem.Quantity - b.PurchasedItem.Quantity);
		    FillPage(0);
	    }
	    
	    private void ShowShop(ItemType type)
	    {
		    currentType = type;
	        goldGameObject.Disable();
			shopLotDataOwner.gameObject.Enable();
			if (type == ItemType.DropCase)
			{
				caseGameObject.SetActive(true);
				itemGameObject.SetActive(false);
			}
			else
			{
				itemGameObject.SetActive(true);
				caseGameObject.SetActive(false);
			}
			// Filters the items on sale to the chosen type; for the Player type only the lot whose
			// item id is "Money" is kept.
			lots = GameWorld.Strategy.Shop.GetItemsOnSale().Where(sl => sl.Item.Type == type);
			
			if (type == ItemType.Player)
			{
				lots = lots.Where(sl => sl.Item.Id == "Money");
			}

		    // Lots are paged from cheapest to most expensive cost quantity.
		    lots = lots.OrderBy(sl => sl.Cost.Quantity);
		    maxPages = lots.Count() - 1;
		    FillPage(0);
	    }

        private void FillPage(int i)
        {
            // The page index is clamped before the buttons and content use it, so the arrow
            // handlers can pass currentPage plus or minus one without range checks.
            currentPage = Mathf.Clamp(i, 0, maxPages);
	        UpdateButtons();
	        
	        if (currentType == ItemType.Gold)
	        {
		        FillGoldPage(currentPage);
		        return;
	        }

	        // FirstOrDefault gives null when the page is past the end of the lots.
	        shopLotDataOwner.ShopLot = lots.Skip(currentPage).FirstOrDefault();

            var nextLot = lots.Skip(currentPage + 1).FirstOrDefault();
            // On page 0, Skip(-1) acts like Skip(0), so prevLot is the first lot; UpdateButtons
            // already hides prevImage in that case.
            var prevLot = lots.Skip(currentPage - 1).FirstOrDefault();

            // With no neighbour the previous sprite stays, but UpdateButtons hides that image at
            // either end of the list.
            if (nextLot != null)
            {
                nextImage.sprite = UiIconHelper.GetBigIcon<Sprite>(nextLot);
            }
            
            if (prevLot != null)
            {
                prevImage.sprite = UiIconHelper.GetBigIcon<Sprite>(prevLot);
            }

            // The pool is reset on every page change, before any reward rows are taken from it.
            rewardItemsPool.Reset();
		
	        // Reward rows are filled only for a drop case that has a lot; money lots leave the
	        // pool empty.
	        if (currentType == ItemType.DropCase && shopLotDataOwner.ShopLot != null)
	        {
		        var template = GameData.GetCaseTemplate(shopLotDataOwner.ShopLot.Item.Id);
		        
		        foreach (var drop in template.DropSlots)
		        {
			        if (drop == null)
			        {
				        throw new ArgumentNullException("drop in caseTemplate.DropSlots is null");
			        }
			        
			        // Talent drops are left out while talents are unavailable, so the case may
			        // show fewer rows than it has slots.
			        if (drop.Type == CaseDropType.Talents && !UiTalentsHelper.IsTalentsAvailable(GameData, GameWorld))
			        {
				        continue;
			        }
			        
			        var item = rewardItemsPool.GetNextElement();
					
			        item.Sprite = UiContentIcons.LoadIcon(drop.Type);

			        if (drop.Variationality != null)
			        {
				        int minQuantity = drop.QuantityMin;
				        var minResult = 0;
				        
				        int maxQuantity = drop.QuantityMax;
				        var maxResult = 0;

				        //min test
				        for (var n = 0; n < drop.Variationality && minQuantity > 0; n++)
				        {
					        // Each round takes half of what remains, or all of it on the last
					        // round or when one is left, and counts it plus one. For example, 5
					        // with Variationality 3 takes 2, 1, 2 and gives 3+2+3 = 8.
					        var portion = n == drop.Variationality - 1 || minQuantity == 1 ? minQuantity : minQuantity / 2;
					        minResult += portion + 1;
					        minQuantity -= portion;
				        }
				        
				        //max test
				        for (var n = 0; n < drop.Variationality && maxQuantity > 0; n++)
				        {
					        var portion = n == drop.Variationality - 1 || maxQuantity == 1 ? maxQuantity : maxQuantity / 2;
					        maxResult += portion + 1;
					        maxQuantity -= portion;
				        }

				        // A single number is shown when the computed min and max are equal;
				        // otherwise a "min - max" range is shown.
				        item.Text = maxResult == minResult
					        ? maxResult.ToString()
					        : string.Format("{0} - {1}", minResult, maxResult);
			        }
			        else if (drop.QuantityMin == drop.QuantityMax)
			        {
				        item.Text = drop.QuantityMax.ToString();
			        }
			        else
			        {
				        item.Text = string.Format("{0} - {1}", drop.QuantityMin, drop.QuantityMax);
			        }
		        }
	        }
		}

	    private void FillGoldPage(int i)
	    {
		    var lot = goldLots.Skip(i).FirstOrDefault();
		    goldImage.sprite = UiResourcesHelper.Load<Sprite>(GetIcon(lot));
		    goldName.text = lot.Name;
		    goldCount.text = lot.PurchasedItem.Quantity.ToString();
		    goldPrice.text = GetPrice(lot);
		    // Old listeners are cleared so a click buys only the lot that is on screen now.
		    goldBuyButton.onClick.RemoveAllListeners();
		    goldBuyButton.onClick.AddListener(() => OnBuyClicked(lot));

		    var nextLot = goldLots.Skip(i + 1).FirstOrDefault();
		    var prevLot = goldLots.Skip(i - 1).FirstOrDefault();
		    if (nextLot != null)
		    {
			    nextImage.sprite = UiResourcesHelper.Load<Sprite>(GetIcon(nextLot));
		    }
            
		    if (prevLot != null)
		    {
			    prevImage.sprite = UiResourcesHelper.Load<Sprite>(GetIcon(prevLot));
		    }
	    }

	    private string GetIcon(Evrino.MadDogs.GameParameters.Purchases lot)
	    {
		    // Maps the known package ids to fixed icon paths; any other id logs an error and falls
		    // back to the item's small icon id.
		    switch (lot.Id)
		    {
			    case "gold80":
				    return "Icons/Items/Gold_small";
			    case "gold500":
				    return "Icons/Items/Gold_5_small";
			    case "gold1200":
				    return "Icons/Items/Gold_4_small";
			    case "gold2500":
				    return "Icons/Items/Gold_2_small";
			    case "gold6500":
				    return "Icons/Items/Gold_3_small";
			    case "gold14000":
				    return "Icons/Items/Gold_6_small";
		    }
		    
		    Log.Error("icon not found, is not a common Purchase lot! lotId: " + lot.Id);

		    return lot.PurchasedItem.Item.IconSet.Small.Id;
		}
	    
        
        private string GetPrice(Evrino.MadDogs.GameParameters.Purchases lot)
        {
            Log.Debug($"Purchases {Purchases.Instance} lot {lot}");
            // Delegates to the purchases service, which returns the display price string for the
            // lot.
            string ret = Purchases.Instance.GetPrice(lot);
            return ret;
        }


        private void UpdateButtons()
        {
            // Both arrows are hidden when there is at most one page. Otherwise each arrow and its
            // preview image turn off at the matching end.
            leftButton.gameObject.SetActiveFast(maxPages > 0);
            rightButton.gameObject.SetActiveFast(maxPages > 0);
            leftButton.interactable = currentPage > 0;
            prevImage.gameObject.SetActive(currentPage > 0);
            rightButton.interactable = currentPage < maxPages;
            nextImage.gameObject.SetActive(currentPage < maxPages);
        }
		
        void OnApplicationFocus(bool hasFocus)
        {
            gameInFocus = hasFocus;
        }

        private void OnBuyClicked(Evrino.MadDogs.GameParameters.Purchases lot)
        {
            // Taps are ignored during the cooldown and while the application is out of focus.
            if (goldBuyTimer > 0f || !gameInFocus)
            {
                return;
            }
            
            StartBuyGoldTimer();
            
            // Top panel raycasts stay blocked during the purchase. The callback restores them, and
            // so does the 5-second fallback if no callback comes.
            UiCanvasManager.TryDisableRaycastCanvas<UiTopPanel>();

            this.WaitTime(() => UiCanvasManager.TryEnableRaycastCanvas<UiTopPanel>()
                , 5f);
            
            SoundManager.PlayUiSound(UiSound.SimpleButtonClick);
	         
            UiManager.AnaliticsController.BuyGold(lot.Id);
            // The manager is copied into a local that the purchase callback captures.
            var manager = UiManager;
            Purchases.Instance.BuyProductById(lot.Id,
	            (id, result, error) =>
	            {
            		manager.UiCanvasManager.TryEnableRaycastCanvas<UiTopPanel>();

                    if (result)
                    {
		                manager.AnaliticsController.BuyGoldCompleted();
                        SoundManager.PlayUiSound(UiSound.ShopBuyItemSuccesfull);
                    }
                    else
                    {
		                Log.Debug($"BuyProductById={result}");
	                    SoundManager.PlayUiSound(UiSound.ShopBuyItemFail);
	                    // On failure the purchase error is shown in a popup with a localized
	                    // title.
	                    manager.PopUpHelper.Notification
	                    (
		                    manager.StrategyGameInstance.GameData.LocalizationStrings.
					                ErrorPopUpPurchaseFailed(),
		                    error,
		                    "OK"
	                    );
                    }
	            }
            );
        }

        private void StartBuyGoldTimer()
        {
            goldBuyButton.interactable = false;
            goldBuyTimer = GoldBuyWaitTime;
        }
        private void PurchaseComplete(Assets.Plugins.Async.Promise<Evrino.MadDogs.Server.Api.Rest.MarketReceiptResponse> promise)
        {
            UiCanvasManager.TryEnableRaycastCanvas<UiTopPanel>();
            GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
            
            if (promise.HasErrors)
            {
                SoundManager.PlayUiSound(UiSound.ShopBuyItemFail);
            }
            else
            {
                SoundManager.PlayUiSound(UiSound.ShopBuyItemSuccesfull);
                UiManager.AnaliticsController.BuyGoldCompleted();
            }
        }

        public override void OnEvent(IEvent eventObject)
        {
	        base.OnEvent(eventObject);
	        
	        // On the case tab only case-opened events are handled, so money changes there show no
	        // reward popup.
	        if (currentType == ItemType.DropCase)
	        {
		        var caseEvent = eventObject as CaseWasOpenedEvent;
                if(caseEvent != null)
                {
			        UiCanvasManager.GetOrCreatePopup<UiReward>().SetRewards(caseEvent.Content);
		        }
                return;
	        }
	        
	        var balanceEvent = eventObject as ItemsChangedEvent;
	        // A popup is shown only when the item is "Money" and the attempted value is positive.
	        if (balanceEvent != null && balanceEvent.ItemTemplateId == "Money" && balanceEvent.AttemptedValue > 0)
	        {
		        UiManager.PopUpHelper.ShowReward(balanceEvent);
	        }
        }
        
        public override void Destroy()
        {
            base.Destroy();
            // The next bank opens on the money tab unless a caller sets Currency to Gold first.
            Currency = UiTabIconType.Money;
        }
    }
}
