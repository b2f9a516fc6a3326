/*
 * Shows a boolean state through the renderer's shared material. Awake applies the default
 * material, then SetState picks the on or off material; a missing renderer or material makes
 * either step do nothing.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class LightIndicator : MonoBehaviour
{
    [SerializeField]
    private Material _defaultMaterial;
    [SerializeField]
    private Material _onMaterial;
    [SerializeField]
    private Material _offMaterial;

    private MeshRenderer _meshRenderer;
    public void Awake()
    {
        TryGetComponent(out _meshRenderer);

        if(_meshRenderer == null) return;

        if(_defaultMaterial == null) return;

        _meshRenderer.sharedMaterial = _defaultMaterial;
    }

    public void SetState(bool state)
    {
        if(_meshRenderer == null) return;

        if(_onMaterial == null ||  _offMaterial == null) return;

        _meshRenderer.sharedMaterial = state ? _onMaterial : _offMaterial;
    }
}
