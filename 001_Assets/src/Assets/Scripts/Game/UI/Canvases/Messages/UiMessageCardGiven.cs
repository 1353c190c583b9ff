/*
 * Shows a mail message that a playcard was given. SetData finds the owned playcard whose template
 * id matches the message and shows it with a count such as "X 3".
 */
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Game.Components.Strategy;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Messages
{
    [UiResource("Mail/UiMessageCardGiven")]
    public class UiMessageCardGiven : UiMessageCanvas
    {
        [SerializeField]
        private UiPlaycardDataOwner playcardDataOwner;

        [SerializeField]
        private Text countText;

        [SerializeField]
        private UiLabel personText;
        
        public void SetData(CardGivenMessage data)
        {
            var itemsHelper = GameWorld.Strategy.Items;
            
            // First throws if no owned playcard has this template id.
            playcardDataOwner.Entity = itemsHelper.ListPlaycards().First(e => e.GetComponent<PlaycardComponent>().TemplateId == data.PlaycardTemplateId);
            countText.text = "X " + data.Count;
        }
    }
}
