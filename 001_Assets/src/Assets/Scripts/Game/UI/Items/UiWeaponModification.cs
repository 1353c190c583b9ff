using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Utils;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;

namespace Assets.Scripts.Game.UI.Items
{
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	using Common.Buttons;
	using Common.Canvas;
	using Components;
	using DataOwner;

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
