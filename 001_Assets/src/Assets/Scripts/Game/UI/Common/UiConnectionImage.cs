/*
 * Colours an Image to show room connection state from a boolean fed repeatedly into
 * UpdateConnection. A private status walks from WaitConnection to Connected. A drop moves it to
 * Disconnected. A reconnection moves it to ConnectedButHaveDisconnect, which lasts until the
 * connection has held for over five seconds. UpdateColor repaints and refreshes the message object
 * only when status differs from the last applied value. DropConnection returns to waiting.
 */
using System;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Common
{
    [RequireComponent(typeof(Image))]
    public class UiConnectionImage : MonoBehaviour
    {
        /// <summary>
        /// UTC ticks of the latest reconnection; this starts the five-second grace period.
        /// </summary>
        private long lastConnectionLost;
        [SerializeField] private UiGameObjectMultiActivator messageGameObject;
        private ConnectionStatus status = ConnectionStatus.WaitConnection;
        /// <summary>
        /// Starts different from status so that the first UpdateColor call always paints.
        /// </summary>
        private ConnectionStatus settedStatus = ConnectionStatus.Disconnected;

        private enum ConnectionStatus
        {
            None,
            WaitConnection,
            Connected,
            Disconnected,
            ConnectedButHaveDisconnect
        }

        private bool isConnected = true;

        public bool IsConnected
        {
            get { return isConnected; }
        }

        public void UpdateConnection(bool isRoomConnected)
        {
            // While waiting, false inputs keep it waiting, and the first true goes straight to
            // Connected with no grace period.
            if (status == ConnectionStatus.WaitConnection)
            {
                this.UpdateColor();
                if (isRoomConnected)
                {
                    status = ConnectionStatus.Connected;
                    this.UpdateColor();
                }
            }
            else
            {
                // An unchanged signal only matters for ending the grace period. For example, after
                // a reconnect at 0 s, a call at 3 s stays gold, while a call at 6 s exceeds the
                // 50,000,000 ticks of five seconds and becomes Connected.
                if (IsConnected == isRoomConnected)
                {
                    if (IsConnected == true && status == ConnectionStatus.ConnectedButHaveDisconnect)
                    {
                        var tenSecondsAgo = DateTime.UtcNow;
                        if (tenSecondsAgo.Ticks - lastConnectionLost > TimeSpan.FromSeconds(5).Ticks)
                        {
                            status = ConnectionStatus.Connected;
                            this.UpdateColor();
                        }
                    }
                    return;
                }
                // A change to true can only follow a drop, so it starts the grace period instead
                // of going straight to Connected.
                if (isRoomConnected == true)
                {
                    lastConnectionLost = DateTime.UtcNow.Ticks;
                    status = ConnectionStatus.ConnectedButHaveDisconnect;
                    this.UpdateColor();
                }
                else
                {
                    status = ConnectionStatus.Disconnected;
                    this.UpdateColor();
                }
            }
            isConnected = isRoomConnected;
        }

        public void UpdateColor()
        {
            if (settedStatus != status)
            {
                settedStatus = status;
                
                // The message is refreshed before repainting; it is visible only in the
                // Disconnected state.
                this.UpdateMessage();
                switch (settedStatus)
                {
                    case ConnectionStatus.WaitConnection:
                        GetComponent<Image>().color = UiColor.TransparencyBlack;
                        break;
                    case ConnectionStatus.Connected:
                        GetComponent<Image>().color = UiColor.MoneyColor;
                        break;
                    case ConnectionStatus.Disconnected:
                        GetComponent<Image>().color = UiColor.HitPointsColor;
                        break;
                    case ConnectionStatus.ConnectedButHaveDisconnect:
                        GetComponent<Image>().color = UiColor.GoldColor;
                        break;
                    default:
                        // Reached only for None, which the shown code never assigns to status.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// hideAnyway hides the message regardless of status; otherwise visibility follows
        /// Disconnected.
        /// </summary>
        public void UpdateMessage(bool hideAnyway = false)
        {
            if (hideAnyway)
            {
                messageGameObject.Disable(this);
            }
            else
            {
                messageGameObject.SetActiveFast(status == ConnectionStatus.Disconnected, this);
            }
        }

        /// <summary>
        /// isConnected is left as is; the waiting branch of UpdateConnection overwrites it on the
        /// next call.
        /// </summary>
        public void DropConnection()
        {
            status = ConnectionStatus.WaitConnection;
            this.UpdateColor();
        }
    }
}
