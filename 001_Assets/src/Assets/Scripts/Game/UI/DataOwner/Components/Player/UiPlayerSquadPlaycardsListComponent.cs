/*
 * Fills a pooled list with one playcard owner per playcard in the squad. Each update builds a new
 * pool from the serialized template owner. It then assigns each filtered card to the next pooled
 * element, in the order the filter returns them.
 */
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Player
{
    public class UiPlayerSquadPlaycardsListComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private UiPlaycardDataOwner playcardDataOwner = null;
        
        private UiPool<UiPlaycardDataOwner> playcardDataOwnerPool;

        public override void OnDataUpdated()
        {
            base.OnDataUpdated();

            var pdo = DataOwner as UiPlayerDataOwner;
            // Updates without a player owner or a player component leave the list untouched.
            if (pdo == null || pdo.PlayerComponent == null)
                return;

            var some = DataOwner.GameWorld.Strategy.Items.ListPlaycards(PlaycardsFilter.IsInSquad).ToList();
            playcardDataOwnerPool = new UiPool<UiPlaycardDataOwner>(playcardDataOwner, false);
            foreach (var card in some)
            {
                var next = playcardDataOwnerPool.GetNextElement();
                next.Entity = card;
            }
        }
    }
}
