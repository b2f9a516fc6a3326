using NobleConnection.ClampedValues;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A progress bar window that follows a point in the world (the target raised by OffsetY) and
/// fills to the normalized value of its progress. The bar starts hidden.
/// </summary>
public class WorldProgressBar : MonoBehaviour, IWindow
{
    [SerializeField] private Image _filling;
    /// <summary>
    /// The bar itself, shown and hidden by SetVisibility.
    /// </summary>
    [SerializeField] private GameObject _content;

    private ClampedValue _progress;

    public WindowManager Manager { get; set; }
    public GameObject MyObject => gameObject;
    public int Priority { get; set; }
    public bool CanBeClosedByManager { get; set; }
    public bool IsOnTop { get; set; }
    public bool ShouldActivateCursor { get; set; }
    public bool ShouldDeactivateCrosshair { get; set; }

    public Transform Target { get; set; }
    public float OffsetY { get; set; }
    public bool IsVisible => _content.activeSelf;

    public void SetProgressBar(ClampedValue progress)
    {
        _progress = progress;
        Refresh();
    }

    public void SetVisibility(bool visible)
    {
        _content.SetActive(visible);
    }

    private void Awake()
    {
        _content.SetActive(false);
    }

    private void LateUpdate()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (_progress != null)
            _filling.fillAmount = _progress.NormalizedValue();

        if (Target == null || Camera.main == null)
            return;

        // Behind the camera the bar would show mirrored, so it is hidden there.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(Target.position + Vector3.up * OffsetY);
        transform.position = screenPoint;
        _filling.enabled = screenPoint.z > 0f;
    }
}
