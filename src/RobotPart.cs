/*
 * Shows or hides a robot body part linked to an AIFunctionType, and swaps its mesh between the
 * original material and a hologram material. Initialization caches the renderer's material and
 * whether the part began inactive. Turning the hologram off restores the original material and
 * hides the part again if it began inactive.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(SkinnedMeshRenderer))]
public class RobotPart : MonoBehaviour
{
    #region fields
    [SerializeField] private AIFunctionType _functionType;
    [SerializeField] private Material _hologramMaterial;
    private Material _originalMaterial;
    private SkinnedMeshRenderer _partRenderer;
    #endregion

    #region properties
    public AIFunctionType FunctionType => _functionType;
    /// <summary>
    /// Both the renderer and the cached original material must be present for the part to count as
    /// initialized.
    /// </summary>
    public bool IsInitialized => _partRenderer != null && _originalMaterial != null;
    public bool ShouldBeDeactivated { get; private set; }
    #endregion

    private void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        if (IsInitialized)
            return;

        // If no renderer is found, Initialize exits before caching a material, so a later call
        // runs again and re-reads activeSelf.
        ShouldBeDeactivated = !gameObject.activeSelf;

        if (_partRenderer == null)
            TryGetComponent(out _partRenderer);
        if (_partRenderer == null)
            return;

        if (_originalMaterial == null)
            _originalMaterial = _partRenderer.material;
    }

    public void ActivatePart()
    {
        if (!IsInitialized)
            Initialize();
        
        if(!SetOriginalMaterial())
            return;

        Toggle(true);
    }

    public void DeactivatePart()
    {
        Toggle(false);
    }

    public void Toggle(bool state)
    {
        gameObject.SetActive(state);
    }

    public bool ToggleHologram(bool state)
    {
        if (state) 
        {
            if (!SetHologramMaterial()) 
                return false;

            Toggle(true);
            return true;
        }

        if (ShouldBeDeactivated) 
            Toggle(false);

        return SetOriginalMaterial();
    }

    private bool SetOriginalMaterial()
    {
        if (_partRenderer == null)
            return false;
        if (_originalMaterial == null)
            return false;
        _partRenderer.sharedMaterial = _originalMaterial;
        // Reports whether the renderer now holds the expected material, so callers can stop before
        // toggling the part.
        return _partRenderer.sharedMaterial == _originalMaterial;
    }

    private bool SetHologramMaterial()
    {
        if (_partRenderer == null)
            return false;
        if (_hologramMaterial == null)
            return false;
        _partRenderer.sharedMaterial = _hologramMaterial;
        return _partRenderer.sharedMaterial == _hologramMaterial;
    }
}
