/*
 * Mail window for a clan invite; besides its resource path, it keeps the base buttons, and each of
 * them closes it.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common.Buttons;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Messages
{
    [UiResource("Mail/UiMessageClanInvite")]
    public class UiMessageClanInvite : UiMessageCanvas
    {
        public void SetData(ClanInvite data)
        {

        }
    }
}
