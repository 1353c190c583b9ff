/*
 * Routes clicks on the sibling Button to the virtual OnClicked method, with the listener
 * registered once in Start.
 */
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(Button))]
    public class UiWeaponBattleAbilityComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private UiBattle.BattleEquipmentType type;

        public override void Start()
        {
            base.Start();
            GetComponent<Button>().onClick.AddListener(OnClicked);
        }

        /// <summary>
        /// Does nothing in this class; a derived type overrides it to act on the click.
        /// </summary>
        protected virtual void OnClicked()
        {

        }
    }
}
