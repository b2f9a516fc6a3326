using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mesh that shows what a container holds. Its material has one index property per slot
/// (which ingredient look fills it) and a colour; blend shape 0 of the mesh follows the fill.
/// </summary>
public class ContentVisualizer : MonoBehaviour
{
    [SerializeField] private SkinnedMeshRenderer _skinnedMeshRenderer;
    /// <summary>
    /// The material's index property of each slot, largest amount first.
    /// </summary>
    [SerializeField] private List<string> _indexes = new() { "_Index0", "_Index1", "_Index2" };
    [SerializeField] private string _colorProperty = "_Color";
    [SerializeField] private Color _defaultColor = Color.white;

    public SkinnedMeshRenderer SkinnedMeshRenderer => _skinnedMeshRenderer;
    public List<string> Indexes => _indexes;

    public void SetIndex(int slot, int index)
    {
        if (slot < 0 || slot >= _indexes.Count || _skinnedMeshRenderer == null)
            return;

        _skinnedMeshRenderer.material.SetInt(_indexes[slot], index);
    }

    public void SetColor(Color color)
    {
        if (_skinnedMeshRenderer == null)
            return;

        _skinnedMeshRenderer.material.SetColor(_colorProperty, color);
    }

    /// <summary>
    /// Empties every slot and gives back the default colour.
    /// </summary>
    public void ResetAll()
    {
        for (int slot = 0; slot < _indexes.Count; slot++)
            SetIndex(slot, 0);

        SetColor(_defaultColor);
    }
}
