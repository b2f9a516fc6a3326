using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel showing one factory's name, icon, place, points and league.
/// </summary>
public class PlayerFactorySummary : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _name;
    [SerializeField] private Image _icon;
    [SerializeField] private TextMeshProUGUI _place;
    [SerializeField] private TextMeshProUGUI _points;
    [SerializeField] private TextMeshProUGUI _league;

    /// <summary>
    /// A null factory leaves the panel as it is; labels left unset are skipped.
    /// </summary>
    public void Initialize(Factory factory)
    {
        if (factory == null)
            return;

        if (_name != null)
            _name.text = factory.MyFactoryName;
        if (_icon != null)
            _icon.sprite = factory.Icon;
        if (_place != null)
            _place.text = factory.Place.ToString();
        if (_points != null)
            _points.text = factory.Points.ToString();
        if (_league != null)
            _league.text = factory.LeagueType.ToString();
    }
}
