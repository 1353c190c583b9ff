/*
 * Shows an update notice in a confirm window by copying the message's UpdateText into the window's
 * Message.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common.Buttons;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Messages
{
    [UiResource("Mail/UiMessageUpdate")]
    public class UiMessageUpdate : UiConfirm
    {
        public void SetData(UpdateMessage data)
        {
            Message = data.UpdateText;
        }
    }

    public class UpdateMessage : Message
    {
        public string UpdateText;
    }
}
