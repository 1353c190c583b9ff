/*
 * Sends logs to the server when the mouse is held inside a fixed region near the top of the screen
 * for five seconds. After that it waits for the button to be released before it can send again.
 */
namespace Assets.Scripts.Game.UI.Utils
{
    using Assets.Scripts.Game.Net;
    using Assets.Scripts.Game.UI.Canvases;
    using Assets.Scripts.Game.UI.Helpers;

    using UnityEngine;

    public class UiLogsSender : MonoBehaviour
    {
        private bool isMousePressed;

        private bool logsIsSended;

        private TimeElapser mousePressedTimer;

        public ServerApi serverApi;

        private void Awake()
        {
            this.mousePressedTimer = new TimeElapser(false);
        }

        private bool CheckPosition()
        {
            // The region is x between 65% and 80% of the width and above the height minus 100, and
            // y above 90% of the height; Unity's mouse y grows upward. At 1920x1080 that gives x
            // from 1249 to 1535 and y above 972.
            return Input.mousePosition.x > Screen.height - 100 && Input.mousePosition.y > Screen.height * 0.9f && Input.mousePosition.x > Screen.width * 0.65
                   && Input.mousePosition.x < Screen.width * 0.8;
        }

        private void Update()
        {
            // logsIsSended stops a long hold from sending more than once per press.
            if (!this.logsIsSended && this.isMousePressed && this.CheckPosition() && this.mousePressedTimer.TimeIsElapsed(5f))
            {
                UiConnectionIndicator.SendLogs(this.serverApi);
                this.logsIsSended = true;
            }
            else if (!this.isMousePressed && Input.GetMouseButtonDown(0) && this.CheckPosition())
            {
                this.isMousePressed = true;
                this.mousePressedTimer.DropLastUpdateTime();
            }
            else if (this.isMousePressed && Input.GetMouseButtonUp(0))
            {
                this.isMousePressed = false;
                this.logsIsSended = false;
            }
        }

        private void OnApplicationFocus(bool isFocudes)
        {
            // Regaining focus resets the press state, so a press that began before focus was lost
            // does not stay latched.
            if (!isFocudes)
            {
                return;
            }

            this.isMousePressed = false;
            this.logsIsSended = false;
        }
    }
}
