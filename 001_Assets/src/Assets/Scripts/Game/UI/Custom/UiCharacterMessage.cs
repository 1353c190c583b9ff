/*
 * Displays a dialogue message as one label per line, with a matching back label for each line. The
 * labels come from two pools built from the serialized template labels. ShowMessage creates the
 * pools on first use, resets both, then fills them from the text split on newlines.
 */
using Assets.Scripts.Game.UI.Common.Labels;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Custom
{
    public class UiCharacterMessage : MonoBehaviour
    {
        [SerializeField]
        private UiLabel messageText;
        [SerializeField]
        private UiLabel messageTextBack;
        private Common.UiPool<UiLabel> messagesPool;
        private Common.UiPool<UiLabel> messagesBackPool;

        public void ShowMessage(Dialogues tutorialDialogue)
        {
            Init();

            messagesPool.Reset();
            messagesBackPool.Reset();

            var tutorialText = tutorialDialogue.Message;
            // Example: "Hi\nGo" splits into two lines, so each pool hands out two labels, one for
            // "Hi" and one for "Go".
            var tutorialTextLines = tutorialText.Split('\n');
            foreach (var tutorialTextLine in tutorialTextLines)
            {
                messagesPool.GetNextElement().Text = tutorialTextLine;
                messagesBackPool.GetNextElement().Text = tutorialTextLine;
            }
        }

        private void Init()
        {
            // The pools are created only once, so later calls return here.
            if (messagesPool != null)
            {
                return;
            }
            messageTextBack.Text = messageText.Text = string.Empty;
            this.messagesPool = new Common.UiPool<UiLabel>(this.messageText, true);
            this.messagesBackPool = new Common.UiPool<UiLabel>(messageTextBack, true);
        }
    }
}
