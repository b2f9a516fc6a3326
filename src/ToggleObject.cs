/*
 * Flips a stored on/off flag and applies it to the target's active state.
 */
using UnityEngine;

public class ToggleObject : MonoBehaviour {
    [SerializeField]
    private GameObject _toToggle;
    [SerializeField]
    private bool _isOn;

    public void Toggle() {
        _isOn = !_isOn;
        _toToggle.SetActive(_isOn);
    }

}
