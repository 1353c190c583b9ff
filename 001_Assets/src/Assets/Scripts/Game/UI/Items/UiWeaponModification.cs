using Assets.Scripts.Game.UI.Arsenal;
using Assets.Scripts.Game.UI.DataOwner.Interfaces;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.DataWatchers;
using Assets.Scripts.Game.UI.DataWatchers.Strategy;
using Assets.Scripts.Game.UI.Enums.MonoBehaviourEnum;
using Assets.Scripts.Game.UI.Utils;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.Items
{
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	using Evrino.MadDogs.Server.Api.Channels.PlayerRoom;
	using Evrino.MadDogs.Game.Events;
	using Assets.Scripts.Game.UI.DataOwner.LabOwners;
	using ArmyStrategies;
	using Common.Buttons;
	using Common.Canvas;
	using Common.Loading;
	using Common.Notifications;
	using Components;
	using Components.Timers;
	using Constructions;
	using Costs;
	using Battle;
	using DataOwner;
	using DataWatchers.BattleLog;
	using DataWatchers.Wars;
	using Enums;
	using Health;
	using Richtext;
	using Suggestion;
	using Suggestion.Helpers;
	using Suggestion.Helpers.Replays;

	/// <summary>
    /// Элемент, реализующий взаимодействие с доспуным оружием для модернизации в кампусе
    /// </summary>
    public class UiWeaponModification : UnityEngine.MonoBehaviour
	{
        /// <summary>
        /// Модернизируемый юнит
        /// </summary>
        public UiItemDataOwner ItemDataOwner;

        /// <summary>
        /// Кнопка отказа от модификации
        /// </summary>
        public UiButtonComponent ForgoButtonComponent;

        /// <summary>
        /// Кнопка добавления улучшения
        /// </summary>
        public Button AddButton;
	}
}
