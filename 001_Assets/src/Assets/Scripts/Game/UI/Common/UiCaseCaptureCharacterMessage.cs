/*
 * Splits a message on newlines into at most two rows. One line hides the first row and goes into
 * the second row; two or more lines fill both rows and ignore the rest.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Common
{

    public class UiCaseCaptureCharacterMessage : MonoBehaviour
    {
        [SerializeField]
        private Text firstRowText;
        [SerializeField]
        private Text secondRowText;

        public void SetText(string text)
        {
            string[] textRows = text.Split('\n');
            if (textRows.Length == 0)
            {
                gameObject.Disable();
            }
            else if (textRows.Length == 1)
            {
                firstRowText.gameObject.Disable();
                secondRowText.text = textRows[0];
            }
            else
            {
                // Re-enabled because an earlier one-line message may have hidden it.
                firstRowText.gameObject.Enable();
                firstRowText.text = textRows[0];
                secondRowText.text = textRows[1];
            }
        }
    }

}
