using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes a button unusable and shows a cover over it while blocked.
/// </summary>
public class ButtonBlocker : MonoBehaviour
{
    [SerializeField] private Button _button;
    [SerializeField] private GameObject _cover;

    public void Block()
    {
        Toggle(true);
    }

    public void Unblock()
    {
        Toggle(false);
    }

    private void Toggle(bool blocked)
    {
        if (_button != null)
            _button.interactable = !blocked;
        if (_cover != null)
            _cover.SetActive(blocked);
    }
}
