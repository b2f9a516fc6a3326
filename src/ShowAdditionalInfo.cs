using UnityEngine;

/// <summary>
/// Puts an object's info rows on the info panel. ShowInfo makes this the panel's current source;
/// subclasses write their rows in UpdateText, and only while they are the current source.
/// </summary>
public abstract class ShowAdditionalInfo : MonoBehaviour, IServiceLocatorComponent
{
    /// <summary>
    /// Whether the rows show when the player looks at the object.
    /// </summary>
    [SerializeField] private bool _showOnFocus = true;

    [ServiceLocatorComponent] private AdditionalInfoPanel _additionalInfo;

    public ServiceLocator MyServiceLocator { get; set; }

    public bool ShowOnFocus => _showOnFocus;

    /// <summary>
    /// True while the panel shows this object's rows.
    /// </summary>
    public bool IsActive => AdditionalInfo != null && AdditionalInfo.CheckCurrentShowAdditionalInfo(this);

    /// <summary>
    /// The scene's info panel. An object spawned after the start looks it up on first use.
    /// </summary>
    protected AdditionalInfoPanel AdditionalInfo
    {
        get
        {
            if (_additionalInfo == null && SceneServiceLocator.Instance != null)
                SceneServiceLocator.Instance.TryGetServiceLocatorComponent(out _additionalInfo, false, true);
            return _additionalInfo;
        }
    }

    public void ChangeShowOnFocus(bool showOnFocus)
    {
        _showOnFocus = showOnFocus;
    }

    public virtual void ShowInfo()
    {
        if (AdditionalInfo == null)
            return;

        AdditionalInfo.Show(this);
        UpdateText();
    }

    public virtual void HideInfo()
    {
        if (AdditionalInfo == null)
            return;

        AdditionalInfo.Hide(this);
    }

    public abstract void UpdateText();

    /// <summary>
    /// A disabled or destroyed object takes its rows off the panel.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (_additionalInfo != null)
            _additionalInfo.Hide(this);
    }
}
