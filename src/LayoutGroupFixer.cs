using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rebuilds a layout once its children have had a frame to size themselves, so rows spawned this
/// frame are laid out.
/// </summary>
public class LayoutGroupFixer : MonoBehaviour
{
    [SerializeField] private RectTransform _layout;

    public void StartFix()
    {
        if (!gameObject.activeInHierarchy)
            return;

        StartCoroutine(Fix());
    }

    private IEnumerator Fix()
    {
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(_layout != null ? _layout : (RectTransform)transform);
    }
}
