/*
 * Presents the current tutorial step's dialogue: the speaker's name, the message, the character
 * art and the way to move on, which is a button press, a click or entering a profile name.
 * ShowTutorial maps a few steps onto other dialogues, looks the dialogue up by step name, and
 * shows or hides the canvas. A continue click raises OnOkClickedEvent, then advances the tutorial,
 * or closes the canvas when NextStepAvailable is false. The name path checks input with
 * CheckUserName before saving it and completing the EnterName step.
 */
using System;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Custom;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Tutorial/UiTutorialDialogue")]
    [UiBackButtonIgnore]
    [UiTopPanelIgnore]
    public class UiTutorialDialogue : UiCanvas
    {
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private UiLabel pressButtonText;
        [SerializeField]
        private UiLabel pressToContinueText;
        [SerializeField]
        private Button pressToContinueButton;
        [SerializeField]
        private UiServiceCharacter character;
        [SerializeField] private InputField nameInput;
        [SerializeField] private Button setNameButton;
        [SerializeField]
        private UiCharacterMessage message;

        [NonSerialized]
        public UnityEvent OnOkClickedEvent = new UnityEvent();


        /// <summary>
        /// Starts true in Initialize. When false, a continue click destroys the dialogue instead of
        /// advancing.
        /// </summary>
        public bool NextStepAvailable { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            pressToContinueButton.onClick.AddListener(OnButtonClicked);
            setNameButton.onClick.AddListener(OnSetNameButtonClicked);
            nameInput.onValueChanged.AddListener(OnNameChanged);
            NextStepAvailable = true;
        }
        
        private void OnNameChanged(string str)
        {
            str = UiManager.CheckUserName(str);
            // The cleaned name needs at least three characters, so "ab" keeps the button disabled
            // and "abc" enables it.
            setNameButton.interactable = str.Length > 2;
        }

        private void OnSetNameButtonClicked()
        {
            string name = UiManager.CheckUserName(nameInput.text);
            // An empty cleaned name logs an error and leaves the step incomplete.
            if (!string.IsNullOrEmpty(name))
            {
                SoundManager.PlayUiSound(UiSound.SetNameButton);
                UiManager.ChangeProfileName(name);
                UiManager.UiTutorial.CompleteStep(TutorialStep.EnterName);
            }
            else
            {
                Debug.LogError("Bad NickName");
            }

        }

        private void OnButtonClicked()
        {
            // Listeners run before the sound, and before the tutorial moves on or the canvas is
            // destroyed.
            OnOkClickedEvent.Invoke();
            SoundManager.PlayUiSound(UiSound.ContinueButton);
            if (NextStepAvailable)
            {
                UiManager.UiTutorial.NextStep(this);
            }
            else
            {
                Destroy();
            }
        }
        
        public override void ShowTutorial(TutorialStep step)
        {
            base.ShowTutorial(step);

            // The CaseGet step reuses the CaseUnlock dialogue, and GangBane shows the GangDrag
            // dialogue while the gang screen is open.
            if (step == TutorialStep.CaseGet)
            {
                step = TutorialStep.CaseUnlock;
            }
            else if (step == TutorialStep.GangBane && UiManager.UiScreenManager.CurrentScreen == UiScreen.UiGang)
            {
                step = TutorialStep.GangDrag;
            }

            // A step with no dialogue, or a destroyed canvas, hides the canvas rather than showing
            // the previous text.
            if (!IsDestroyed && GameData.FindDialogues(step.ToString()) != null)
            {
                var tutorialDialogue = GameData.GetDialogues(step.ToString());
                ShowMessage(tutorialDialogue);
                Show(false);
            }
            else
            {
                Hide(false);
            }
        }

        public void ShowMessage(Dialogues tutorialDialogue)
        {
            Log.Info(tutorialDialogue.Id);
            titleText.text = tutorialDialogue.Character.Name;
            message.ShowMessage(tutorialDialogue);
            // The dialogue's character type is cast by numeric value to the UI character enum, so
            // the two enums must line up.
            character.SetCharacter((UiServiceCharacter.UiServiceCharacterType)tutorialDialogue.Character.CharacterType);
            UpdateSkipWith(tutorialDialogue.SkipWith);
            
        }

        public void UpdateSkipWith(DialogueSkipWith tutorialDialogueSkipWith)
        {
            pressButtonText.gameObject.SetActiveFast(tutorialDialogueSkipWith == DialogueSkipWith.PressButton);
            pressToContinueText.gameObject.SetActiveFast(tutorialDialogueSkipWith == DialogueSkipWith.Click);
            pressToContinueButton.gameObject.SetActiveFast(tutorialDialogueSkipWith == DialogueSkipWith.Click);
            nameInput.gameObject.SetActiveFast(tutorialDialogueSkipWith == DialogueSkipWith.EnterName);
            setNameButton.gameObject.SetActiveFast(tutorialDialogueSkipWith == DialogueSkipWith.EnterName);
            // Applies the same three-character rule as OnNameChanged to the current field text.
            setNameButton.interactable = UiManager.CheckUserName(nameInput.text).Length > 2;
            string name = UiManager.CustomState.GetString("ProfileName", "DefaultValue");
            string nameLower = name.ToLower();
            // Placeholder names are cleared, ignoring case, so the field shows the localized
            // enter-name prompt instead.
            if (nameLower == "localhost" || nameLower == "newplayer" || nameLower == "new player")
            {
                name = string.Empty;
              nameInput.placeholder.GetComponent<Text>().text = StrategyGameInstance.GameData.LocalizationStrings.ProfilePageEnterName();
            }
            // Setting the text raises onValueChanged, which reruns OnNameChanged on the prefilled
            // name.
            nameInput.text = name;
        }

    }
}
