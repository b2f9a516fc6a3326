using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HUD panel listing the info rows of what the player looks at. One ShowAdditionalInfo at a
/// time is its source; its rows are AdditionalInfoField objects under the content, pooled.
/// </summary>
public class AdditionalInfoPanel : MonoBehaviour, IServiceLocatorComponent
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Transform _content;
    [SerializeField] private AdditionalInfoField _additionalInfoFieldPrefab;
    [SerializeField] private RadarChart _radarChart;

    private readonly List<AdditionalInfoField> _fields = new();
    private ShowAdditionalInfo _current;

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Shown only for ingredients with stat points; null when the panel has none.
    /// </summary>
    public RadarChart RadarChart => _radarChart;

    public bool CheckCurrentShowAdditionalInfo(ShowAdditionalInfo showAdditionalInfo)
    {
        return _current != null && _current == showAdditionalInfo;
    }

    /// <summary>
    /// Makes the source current and opens the panel empty; the source then writes its rows.
    /// </summary>
    public void Show(ShowAdditionalInfo showAdditionalInfo)
    {
        _current = showAdditionalInfo;
        SetAdditionalInfoText(new List<AdditionalInfoFieldContent>());
        if (_radarChart != null)
            _radarChart.gameObject.SetActive(false);
        _panel.SetActive(true);
    }

    /// <summary>
    /// Closes the panel, but only for its current source.
    /// </summary>
    public void Hide(ShowAdditionalInfo showAdditionalInfo)
    {
        if (_current != showAdditionalInfo)
            return;

        _current = null;
        _panel.SetActive(false);
    }

    /// <summary>
    /// One row per content, in order; rows beyond the count are hidden, missing ones spawned.
    /// </summary>
    public void SetAdditionalInfoText(List<AdditionalInfoFieldContent> contents)
    {
        while (_fields.Count < contents.Count)
            _fields.Add(Instantiate(_additionalInfoFieldPrefab, _content));

        for (int i = 0; i < _fields.Count; i++)
        {
            bool used = i < contents.Count;
            _fields[i].gameObject.SetActive(used);
            if (!used)
                continue;

            _fields[i].Initialize(contents[i]);
            _fields[i].Toggle(true, 0f, 0f);
        }
    }
}
