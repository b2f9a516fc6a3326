using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Order timer window. The trigger names "Show", "Stop" and "Hide" must match parameters in the
/// animator controller.
/// </summary>
public class OrderCounter : MonoBehaviour, IWindow
{
    #region Serialized Fields
    [SerializeField] private TextMeshProUGUI _timerText;
    [SerializeField] private Gradient        _textColorGradient;
    [SerializeField] private Animator        _animator;
    #endregion

    #region Public Members

    #region IWindow

    public WindowManager Manager     { get; set; }
    public GameObject    MyObject    => gameObject;
    public int           Priority    { get; set; }
    public bool          CanBeClosedByManager { get; set; }
    public bool          IsOnTop              { get; set; }
    public bool          ShouldActivateCursor { get; set; }
    public bool          ShouldDeactivateCrosshair  { get; set; }

    #endregion
    
    /// <summary>
    /// Calls animation at timer window to show it
    /// </summary>
    public void ShowCounter()
    {
        _animator.SetTrigger("Show");
    }
    
    /// <summary>
    /// Calls animation at timer window to stop blinking
    /// </summary>
    public void StopCounter()
    {
        _animator.SetTrigger("Stop");
    }

    /// <summary>
    /// Calls animation at timer window to hide it
    /// </summary>
    public void HideCounter()
    {
        _animator.SetTrigger("Hide");
    }

    /// <summary>
    /// Set max duration for order. Used to interpolate timer color.
    /// </summary>
    /// <param name="maxValue"></param>
    public void SetMaxCounterValue(int maxValue)
    {
        _maxValue = maxValue;
    }

    /// <summary>
    /// Update timer text and color
    /// </summary>
    /// <param name="time"></param>
    public void UpdateCounter(float time)
    {
        // The "mm" format shows only the minutes part, so hours are dropped. For example, 75.4 s
        // shows "01:15" and 3700 s shows "01:40".
        System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(time);
        _timerText.text = timeSpan.ToString(@"mm\:ss");

        SetTextColor(time);
    }
    
    #endregion

    #region Private Members

    private int _maxValue;

    /// <summary>
    /// Set color in interpolated between gradient colors
    /// </summary>
    /// <param name="time"></param>
    private void SetTextColor(float time)
    {
        // InverseLerp clamps to 0..1. With a max of 120 and 30 s left, t = 0.25. A full timer
        // reads the gradient's right end and an expired one reads its left end.
        float t = Mathf.InverseLerp(0, _maxValue, time);
        _timerText.color = _textColorGradient.Evaluate(t);
    }
    
    #endregion
}
