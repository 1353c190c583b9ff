/*
 * Thin wrapper over a serialized Text component that exposes its string and color and fills the
 * string from tab data.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Game.UI.Common.Tabs;

namespace Assets.Scripts.Game.UI.Common.Labels
{
    public class UiLabel : MonoBehaviour
    {
        [SerializeField]
        private Text textComponent;

        public string Text
        {
            get { return TextComponent.text; }
            set { TextComponent.text = value; }
        }

        public Color Color
        {
            get { return TextComponent.color; }
            set { TextComponent.color = value; }
        }

        public IUiData Data { get; private set; }

        public Text TextComponent
        {
            get { return textComponent; }
        }

        public void SetData(IUiData data)
        {
            // Casts to UiSimpleTabData and shows only its Title; other data types throw here.
            Text = ((UiSimpleTabData)data).Title;
        }
    }
}
