/*
 * Mirrors a slider's value into a Text label and sets a separate title text.
 */
namespace Assets.Scripts.Game.UI.Custom.Components 
{
    using UnityEngine;
    using UnityEngine.UI;

    public class UiSliderWithValueDisplay : MonoBehaviour 
    {
        [SerializeField]
        private Text displayTextComponent;

        [SerializeField]
        private Text titleTextComponent;

        [SerializeField]
        private Slider sliderComponent;

        public void Start()
        {
            this.sliderComponent.onValueChanged.AddListener(this.OnValueChanged);
            // Shows the starting value, since the listener fires only on later changes.
            this.OnValueChanged(this.sliderComponent.value);
        }

        private void OnValueChanged(float value)
        {
            this.displayTextComponent.text = value.ToString();
        }

        public void SetValue(int value)
        {
            // Goes through the slider, so the label follows through onValueChanged once Start has
            // added the listener.
            this.sliderComponent.value = value;
        }

        public void SetTitle(string value)
        {
            this.titleTextComponent.text = value;
        }
    }
}
