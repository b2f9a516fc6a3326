using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chart of an ingredient's stat points: one axis image per point, filled to its value.
/// </summary>
public class RadarChart : MonoBehaviour
{
    [SerializeField] private Image[] _axes;

    public void UpdateRadarChart(IngredientStats ingredientStats)
    {
        gameObject.SetActive(true);

        IngredientPoint[] points = ingredientStats.IngredientPoints;
        for (int i = 0; i < _axes.Length; i++)
            _axes[i].fillAmount = i < points.Length ? points[i].PointValue.NormalizedValue() : 0f;
    }
}
