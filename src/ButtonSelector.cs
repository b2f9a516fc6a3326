using UnityEngine;

/// <summary>
/// The highlight of a bookmark or list button, shown while its page is the selected one.
/// </summary>
public class ButtonSelector : MonoBehaviour
{
    [SerializeField] private GameObject _selection;

    public void SetSelecting(bool selecting)
    {
        if (_selection != null)
            _selection.SetActive(selecting);
    }
}
