/*
 * A confirmation pop-up canvas that shows a title, a message or an icon between two texts, and a
 * row of buttons built at runtime from prefabs. A second layout shows a weapon upgrade with old
 * level, new level and damage. Initialize resets the pop-up to the plain message layout and wires
 * the background button to close it. Each button is parented to whichever layout is active when it
 * is created, so the layout must be chosen before buttons are added. The backgroundButtonDisabled
 * flag is shared by the default and the overridden background handlers.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.Sound.Players;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.DataOwner.Components.ShopLots;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using UiBuyButtonComponent = Assets.Scripts.Game.UI.Common.Buttons.BuyButton.UiBuyButtonComponent;
using System;
using Utils;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("NotEnoughMoney/UiConfirm")]
    [UiBackButtonDisabled]
    [UiTopPanelIgnore]
    public class UiConfirm : UiCanvas
    {
        [SerializeField] private Text titleText;
        [SerializeField] private Text messageText;
        [SerializeField] private Transform buttonsContainer;

        [SerializeField] private Transform weaponUpgradeContainer;
        
        [SerializeField] private Transform iconContainer;
        [SerializeField] private Image icon;
        [SerializeField] private Text messageBeforeIcon;
        [SerializeField] private Text messageAfterIcon;
        [SerializeField] private Button defaultCancelBackGroundButton;
        [SerializeField] private GameObject windowGameObject;
        [SerializeField] private GameObject windowWeaponUpgardeGameObject;
        [SerializeField] private Text wasWeaponLevelText;
        [SerializeField] private Text becameWeaponLevelText;
        [SerializeField] private Text weaponDamageText;
        
        /// <summary>
        /// Checked both when an override is installed and at click time, so setting it later still
        /// blocks the background button; only Initialize clears it.
        /// </summary>
        private bool backgroundButtonDisabled;

        public override void Initialize()
        {
            base.Initialize();
            messageText.gameObject.Enable();
            // Hides the icon row's parent as well as the row; AddIconWithText enables both again.
            iconContainer.transform.parent.gameObject.Disable();
            iconContainer.gameObject.Disable();
            defaultCancelBackGroundButton.onClick.AddListener(BackGroundCancelPressed);
            windowWeaponUpgardeGameObject.Disable();
            windowGameObject.Enable();
            backgroundButtonDisabled = false;
        }

        /// <summary>
        /// Plays the close sound and destroys the pop-up, unless the background button has been
        /// disabled.
        /// </summary>
        private void BackGroundCancelPressed()
        {
            if (backgroundButtonDisabled)
            {
                return;
            }
            SoundManager.GetPlayer<UiSoundPlayer>().Play(UiSound.CloseButtonClick);
            Destroy();
        }

        public void DisableBackGroundButton()
        {
            backgroundButtonDisabled = true;
        }

        /// <summary>
        /// If the flag is already set, the default listener is kept, and that listener does nothing
        /// while the flag stays set.
        /// </summary>
        public void OverrideBackgroundButtonAction(UnityAction action, bool needInternetConnection = false)
        {
            if (action == null) throw new ArgumentNullException("action");
            if (backgroundButtonDisabled)
            {
                return;
            }
            // RemoveAllListeners clears only listeners added from code, which drops the default
            // close handler added in Initialize.
            defaultCancelBackGroundButton.onClick.RemoveAllListeners();
            defaultCancelBackGroundButton.onClick.AddListener(delegate
            {
                // The flag is tested again here because DisableBackGroundButton may be called
                // after the override is installed.
                if (backgroundButtonDisabled)
                {
                    return;
                }
                // When a connection is required and none is available, the click is ignored. The
                // pop-up stays open and the action does not run.
                if (needInternetConnection)
                { 
                    if (ConnectionStatusChecker.CheckInternetAvailability())
                    { 
                        // Closes the pop-up, then runs the action.
                        BackGroundCancelPressed();
                        action();
                    }
                }
                else
                {
                    BackGroundCancelPressed();
                    action();
                }
            });
        }

        /// <summary>
        /// The prefab path comes from the UiResource attribute on T, so every button type used here
        /// must carry that attribute.
        /// </summary>
        private T CreateButton<T>() where T : UiButtonComponent
        {
            string path = ResourceAttribute.GetPath<UiResourceAttribute>(typeof(T));
            var prefab = UiResourcesHelper.Load<GameObject>(path);
            GameObject gameObject = Object.Instantiate(prefab);
            // Buttons go into the weapon upgrade container only while that window is active in the
            // hierarchy; otherwise they go into the generic buttons container.
            gameObject.transform.SetParent(windowWeaponUpgardeGameObject.activeInHierarchy ? weaponUpgradeContainer : buttonsContainer);
            // SetParent keeps world scale by default, so the local scale is reset to the prefab's
            // unit scale.
            gameObject.transform.localScale = Vector3.one;
            T buttonComponent = gameObject.GetComponent<T>();
            // Links the button back to this canvas.
            buttonComponent.UiCanvas = this;
            return buttonComponent;
        }

        /// <summary>
        /// An empty or null text falls back to the localized cancel label. Listener order is sound,
        /// then close, then the action; with needInternetConnection and no connection the pop-up
        /// stays open and the action does not run.
        /// </summary>
        public UiButtonComponent AddTextButton(UiButtonStyleEnum style, string text, UnityAction action = null, UiSound sound = UiSound.CancelButton, bool needInternetConnection = false)
        {
            if (string.IsNullOrEmpty(text))
            {
                text = GameData.LocalizationStrings.CancelButton();
            }
            var uiButtonComponent = CreateButton<UiButtonComponent>();
            uiButtonComponent.SetStyle(style);
            uiButtonComponent.Text = text;
            uiButtonComponent.OnClick.AddListener(() => SoundManager.PlayUiSound(sound));
            uiButtonComponent.OnClick.AddListener(delegate
            {
                if (needInternetConnection)
                {
                    if (ConnectionStatusChecker.CheckInternetAvailability())
                    {
                        Destroy();
                    }
                }
                else
                {
                    Destroy();
                }
            });
            if (action != null)
            {
                uiButtonComponent.OnClick.AddListener(delegate
                {
                    // Availability is queried separately from the close listener above. A
                    // connection lost between the two checks could close the pop-up without
                    // running the action.
                    if (!needInternetConnection || ConnectionStatusChecker.CheckInternetAvailability())
                    {
                        action();
                    }
                });
            }
            return uiButtonComponent;
        }

        /// <summary>
        /// A gray button with the localized cancel label that only plays the cancel sound and
        /// closes the pop-up.
        /// </summary>
        public UiButtonComponent AddCancelButton()
        {
            var uiButtonComponent = CreateButton<UiButtonComponent>();
            uiButtonComponent.SetStyle(UiButtonStyleEnum.Gray);
            uiButtonComponent.Text = GameData.LocalizationStrings.CancelButton();
            uiButtonComponent.OnClick.AddListener(() => SoundManager.PlayUiSound(UiSound.CancelButton));
            uiButtonComponent.OnClick.AddListener(Destroy);
            return uiButtonComponent;
        }

        public UiBuyButtonComponent AddBuyButton(UiButtonStyleEnum style, UiBuyButtonStatus status, ItemsWithQuantity price, string text, UnityAction action)
        {
            // As in AddTextButton, an empty or null label falls back to the localized cancel text.
            if (string.IsNullOrEmpty(text))
            {
                text = GameData.LocalizationStrings.CancelButton();
            }
            UiBuyButtonComponent uiButtonComponent = CreateButton<UiBuyButtonComponent>();
            uiButtonComponent.SetStyle(style);  
            uiButtonComponent.Text = text;
            // Destroy is registered before the action, so the pop-up closes first. Unlike
            // AddTextButton, there is no sound and no connectivity check.
            uiButtonComponent.OnClick.AddListener(Destroy);
            uiButtonComponent.OnClick.AddListener(action);
            // Price and status are applied after the listeners are registered.
            uiButtonComponent.SetPrice(price);
            uiButtonComponent.SetStatus(status);
            return uiButtonComponent;
        }

        public void AddIconWithText(string path, string textBefore, string textAfter, Color textColor)
        {
            // Replaces the plain message with the icon row. The message stays hidden unless
            // ShowMessage is called.
            messageText.gameObject.Disable();
            iconContainer.transform.parent.gameObject.Enable();
            if (iconContainer != null)
            {
                iconContainer.gameObject.Enable();
            }

            // Each optional element is filled only when it is assigned, so prefabs without some of
            // them still work.
            if (icon != null)
            {
                icon.sprite = UiResourcesHelper.Load<Sprite>(path);
            }

            if (messageBeforeIcon != null)
            {
                messageBeforeIcon.text = textBefore;
                messageBeforeIcon.color = textColor;
            }

            if (messageAfterIcon != null)
            {
                messageAfterIcon.text = textAfter;
                messageAfterIcon.color = textColor;
            }
        }

        public void UpgradeWeaponPopUp(int levelBecame, int damage, UnityAction onOkButtonPressed)
        {
            // The upgrade layout is switched on before the OK button is added, so CreateButton
            // parents that button into weaponUpgradeContainer.
            windowWeaponUpgardeGameObject.Enable();
            windowGameObject.Disable();
            
            becameWeaponLevelText.text = levelBecame.ToString();
            // The previous level is derived rather than passed in. For example, levelBecame 5
            // shows 4 as the old level and 5 as the new one.
            wasWeaponLevelText.text = (levelBecame - 1).ToString();
            weaponDamageText.text = damage.ToString();
            
            // Pressing this button plays the OK sound, closes the pop-up, then runs
            // onOkButtonPressed, with no connectivity check.
            AddTextButton(UiButtonStyleEnum.Blue, StrategyGameInstance.GameData.LocalizationStrings.LevelUpWeaponUpgradeButton(), onOkButtonPressed, UiSound.OkButton, false);
        }

        /// <summary>
        /// Write-only; it sets the title label directly.
        /// </summary>
        public string Title
        {
            set { titleText.text = value; }
        }

        public string Message
        {
            set
            {
                // A null or empty value hides the message text instead of showing a blank line. A
                // non-empty value sets the text but does not re-show a hidden message, so
                // ShowMessage is needed for that.
                if (string.IsNullOrEmpty(value))
                {
                    HideMessage();
                }
                else
                {
                    messageText.text = value; 
                }
            }
        }

        public void HideMessage()
        {
            messageText.gameObject.Disable();
        }

        public void ShowMessage()
        {
            messageText.gameObject.Enable();
        }

        public void WrapWindow()
        {
            // Wraps whichever layout window is currently active.
            WrapElementsToCanvas(windowWeaponUpgardeGameObject.activeInHierarchy ? windowWeaponUpgardeGameObject : windowGameObject);

            // The sorting settings below are applied to windowGameObject's Canvas whichever layout
            // was wrapped. Its override order of 32700 draws it above canvases with a lower
            // sorting order.
            Canvas canvas = windowGameObject.GetComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 32700;

            Canvas parenCanvas = GetComponent<Canvas>();
            // Copies render mode, camera and sorting layer from the pop-up's own Canvas, so the
            // window renders in the same space as its parent.
            canvas.renderMode = parenCanvas.renderMode;
            canvas.worldCamera = parenCanvas.worldCamera;
            canvas.sortingLayerID = parenCanvas.sortingLayerID;
        }
    }
}
