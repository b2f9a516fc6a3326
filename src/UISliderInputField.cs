/*
 * Lets a typed number set a slider. When editing ends, a number inside the slider's range becomes
 * its value, and the field is cleared in every case.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISliderInputField : MonoBehaviour {
    [SerializeField]
    private Slider _slider;
    [SerializeField]
    private TMP_InputField _inputField;

    private void Awake() {
        _inputField.onEndEdit.AddListener(OnApplyText);
    }

    public void OnApplyText(string text) {
        if(float.TryParse(text, out float value)) {
            // Out-of-range input, such as 150 with a maximum of 100, is dropped, not clamped.
            if(value > _slider.maxValue || value < _slider.minValue) {
                _inputField.text = "";
                return;
            }
            _slider.value = value;
        }
        _inputField.text = "";
    }
}
