/*
 * Mirrors a UI Slider's value into a Text label: Awake shows the starting value, and
 * OnValueChanged forwards each new value to UpdateValue.
 */
namespace Giant.Scene.Runner
{
    using UnityEngine;
    using UnityEngine.UI;

    public class DebugSlider : MonoBehaviour
    {
        [SerializeField] private Slider _slider      = null;
        [SerializeField] private Text _valueLabel    = null;

        public void Awake()
        {
            UpdateValue(_slider.value);
        }

        /// <summary>
        /// OnValueChanged
        /// </summary>
        public void OnValueChanged(float value)
        {
            UpdateValue(value);
        }

        /// <summary>
        /// UpdateValue
        /// </summary>
        public void UpdateValue(float value)
        {
            // The value is formatted with the default float string conversion, so no rounding is
            // applied.
            _valueLabel.text = string.Format("{0}", value);
        }

    }
}
