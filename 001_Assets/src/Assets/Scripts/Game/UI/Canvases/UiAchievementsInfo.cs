/*
 * Achievements info popup whose close button destroys it; UiAchievements opens it from its Back
 * buttons.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Achievements/UiAchievementsInfo")]
    [UiTopPanelDisabled]
    public class UiAchievementsInfo : UiCanvas
    {
        [SerializeField]
        private Button closeButton;

        public override void Initialize()
        {
            base.Initialize();
            closeButton.onClick.AddListener(Destroy);
        }
    }
}
