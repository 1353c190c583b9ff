/*
 * Displays one cheat entry: a text label plus a set of text buttons produced by a pool built
 * around a serialized template button. SetData casts the data to UiCheatItemData, creates the pool
 * on first use, and then either fills the buttons from ButtonsData or, when ButtonsData is null,
 * resets the pool.
 */
namespace Assets.Scripts.Game.UI.Cheats
{
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Buttons;
    using UnityEngine;
    using UnityEngine.UI;

    public class UiCheatItem : MonoBehaviour, IUiDataAccepter
    {
        [SerializeField]
        private Text textComponent;

        [SerializeField]
        private UiTextButton button;

        private UiPoolDataAccepter<UiTextButton> buttonPool;

        #region Implementation of IUiDataAccepter

        public IUiData Data { get; private set; }

        public void SetData(IUiData data)
        {
            // The cast throws InvalidCastException if any other IUiData type is passed.
            var properData = (UiCheatItemData)data;
            this.InitPool();

            if (properData.ButtonsData != null)
            {
                this.buttonPool.SetData(properData.ButtonsData, false, true);
            }
            else
            {
                this.buttonPool.Reset();
            }
            
            this.textComponent.text = properData.Text;
        }

        /// <summary>
        /// Creates the pool only once, so later SetData calls reuse the same pooled buttons.
        /// </summary>
        private void InitPool()
        {
            if (this.buttonPool == null)
            {
                this.buttonPool = new UiPoolDataAccepter<UiTextButton>(this.button, false);
            }
        }

        public void ManualUpdate()
        {
        }

        #endregion
    }
}
