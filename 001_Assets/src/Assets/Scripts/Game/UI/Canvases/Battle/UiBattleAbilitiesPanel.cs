/*
 * Shows the abilities panel for one entity and routes it to the own-team sub-panel or the enemy
 * sub-panel, by comparing the entity's team with the tactical game's player team. SetPlaycard must
 * run first: it stores the entity and the ownership flag that UpdateTurnCost and UpdateHighlight
 * check, so both do nothing for enemy entities or before any entity is set.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Battle
{
    public class UiBattleAbilitiesPanel : UiBattleCanvasElement
    {
        [SerializeField]
        private Image backgroundGlowImage;

        [SerializeField]
        private UiBattleEnemyAbilities enemyPanel;

        [SerializeField]
        private UiBattleMyAbilities myPanel;

        public UiBattleMyAbilities MyPanel
        {
            get { return myPanel; }
        }

        private bool isMyPlaycard;

        private EntityInfo info;

        public void SetPlaycard(EntityInfo entityInfo)
        {
            // A null entity disables the panel but keeps the previous entity and ownership flag.
            if (entityInfo == null)
            {
                gameObject.Disable();
                return;
            }

            info = entityInfo;
            gameObject.Enable();

            isMyPlaycard = (TeamId)info.Team == UiBattle.TacticalGameInstance.PlayerTeam;

			// COLORS
			backgroundGlowImage.color = !isMyPlaycard ? UiColor.EnemyFrameColor : UiColor.AllyFrameColor;

            MyPanel.gameObject.SetActive(isMyPlaycard);
            enemyPanel.gameObject.SetActive(!isMyPlaycard);

            if (isMyPlaycard)
            {
                MyPanel.SetPlaycard(info);
            }
            else
            {
                enemyPanel.SetPlaycard(info);
            }

            // Starts the cost display at zero points left; for enemies this returns at once.
            UpdateTurnCost(0);
        }

        public void UpdateTurnCost(int pointsLeft)
        {
            if (!isMyPlaycard)
            {
                return;
            }

            MyPanel.UpdateTurnCost(pointsLeft);
        }

        public void UpdateHighlight()
        {
            if (!isMyPlaycard)
            {
                return;
            }

            MyPanel.UpdateHighlight();
        }
    }
}
