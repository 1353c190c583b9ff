/*
 * Icon-plus-number label. SetData stores a UiIconLabelData and refreshes at once, and the icon
 * sprite is loaded from its path. Numbers are shown as magnitudes, with a separate minus object
 * toggled for negative values.
 */
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Common.Labels
{
    public class UiIconLabel : MonoBehaviour, IUiDataAccepter
    {
        #region Serialized
        [SerializeField] protected Image IconImageComponent;
        [SerializeField] protected Text TextComponent;
        [SerializeField] protected Transform MinusTextComponent;
        #endregion

        #region Variables

        public Sprite Sprite
        {
            set { IconImageComponent.sprite = value; }
        }

        public string Text
        {
            set { TextComponent.text = value; }
        }

        public float Value
        {
            set
            {
                // Shows the magnitude; the minus object, if assigned, carries the sign. For
                // example, -5 shows "5" with the minus visible.
                Text = Mathf.Abs(value).ToString();
                if (MinusTextComponent != null)
                {
                    MinusTextComponent.gameObject.SetActiveFast(value < 0);
                }
            }
        }

        public Color IconColor
        {
            get { return IconImageComponent.color; }
            set { IconImageComponent.color = value; }
        }

        public Color TextColor
        {
            get { return TextComponent.color; }
            set { TextComponent.color = value; }
        }
        #endregion

        #region Logic
        public virtual void OnDataUpdated()
        {
            var data = IconData;

            Sprite = UiResourcesHelper.Load<Sprite>(data.IconPath);
            IconColor = data.IconColor;
            // A value whose magnitude exceeds 0.001 wins over Text. TextValue 12 shows "12", and
            // TextValue 0 falls back to the string.
            Text = Mathf.Abs(data.TextValue) > 0.001f ? Mathf.Abs(data.TextValue).ToString() : data.Text;
            TextColor = data.TextColor;
            if (MinusTextComponent != null)
            {
                // Shown when TextValue is negative, including tiny negatives that still display
                // Text.
                MinusTextComponent.gameObject.SetActiveFast(data.TextValue < 0);
            }
        }

        public UiIconLabelData IconData
        {
            // Data must be a UiIconLabelData, or this cast throws.
            get { return (UiIconLabelData)Data; }
        }

        public IUiData Data { get; private set; }

        public void SetData(IUiData data)
        {
            Data = data;
            OnDataUpdated();
        }

        public void ManualUpdate()
        {
        }
        #endregion
    }
}
