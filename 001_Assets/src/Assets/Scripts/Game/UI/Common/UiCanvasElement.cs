/*
 * Gives UI components access to their UiCanvas and to the UI manager, game world, game data and
 * localization strings reached through that canvas. UiManager returns null when no canvas is set.
 * The game accessors throw NullReferenceException when the canvas or its strategy game instance is
 * missing.
 */
using Assets.Scripts.Game.UI.Common.Canvas;


using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Game;

using UnityEngine;

namespace Assets.Scripts.Game.UI.Common
{
    /// <summary>
    /// Element for canvas.
    /// </summary>
    public class UiCanvasElement : MonoBehaviour
    {
        /// <summary>
        /// Every element must have a canvas instance.
        /// </summary>
        [SerializeField]
        private UiCanvas canvas;

        public UiCanvas UiCanvas
        {
            get { return canvas; }
            set
            {
                // Assigned without checks; a null canvas only fails later, in the accessors below.
                canvas = value;
            }
        }

        public UiManager UiManager
        {
            get
            {
                return UiCanvas == null ? null : UiCanvas.UiManager;
            }
        }
        public GameWorld GameWorld
        {
            get
            {
               if (StrategyGameInstance == null) throw new System.NullReferenceException("StrategyGameInstance");
                return StrategyGameInstance.GameWorld;

            }
        }

        public GameData GameData
        {
            get
            {
                if (StrategyGameInstance == null) throw new System.NullReferenceException("StrategyGameInstance");
                return StrategyGameInstance.GameData;
            }
        }

        /// <summary>
        /// Goes through GameData, so it throws under the same conditions.
        /// </summary>
        public GameData.LocalizationStringsGetter Localization
        {
            get { return GameData.LocalizationStrings; }
        }

        public IStrategyGameInstance StrategyGameInstance
        {
            get
            {
                if (UiCanvas == null)
                    throw new System.NullReferenceException("UiCanvas");
                return UiCanvas.StrategyGameInstance;

            }
        }
    }
}
