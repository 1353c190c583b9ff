/*
 * Shows a difficulty rating as three stars by tinting the center and right stars white or dark.
 * Start applies the serialized value, and SetDifficulty can change it at runtime.
 */
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Items {
    public class UiDifficultyElement : MonoBehaviour {
        [SerializeField] private Image leftStar;
        [SerializeField] private Image centerStar;
        [SerializeField] private Image rightStar;

        [SerializeField] private Difficulty difficulty;

        private void Start() {
            SetDifficulty(difficulty);
        }

        public void SetDifficulty(Difficulty difficulty) {
            this.difficulty = difficulty;

            // The left star is never recoloured, so it always counts as lit. Easy darkens two
            // stars, Normal one, and Hard none. A value outside the enum leaves the colours
            // unchanged but is still stored.
            switch (difficulty) {
                case Difficulty.Easy:
                    centerStar.color = UiColor.DarkStarColor;
                    rightStar.color = UiColor.DarkStarColor;
                    break;
                case Difficulty.Normal:
                    centerStar.color = Color.white;
                    rightStar.color = UiColor.DarkStarColor;
                    break;
                case Difficulty.Hard:
                    centerStar.color = Color.white;
                    rightStar.color = Color.white;
                    break;
            }
        }

        public enum Difficulty {
            Easy,
            Normal,
            Hard
        }
    }
}
