using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Board that shows order info as spawned AdditionalInfoField rows. It registers itself with
/// OrdersManager in CustomAwake.
/// </summary>
public class OrderSign : MonoBehaviour, IAwake, IServiceLocatorComponent
{
    #region Serialized Fields

    /// <summary>
    /// Must be filled before CustomAwake runs, because CustomAwake calls it straight away.
    /// </summary>
    [ServiceLocatorComponent(true)]
    private OrdersManager _ordersManager;

    [SerializeField] private TextMeshProUGUI _orderText;
    [SerializeField] private RectTransform   _layoutTransform;
    [SerializeField] private AdditionalInfoField _additionalInfoFieldPrefab;
    #endregion

    #region Public Members

    #region IServiceComponent

    public ServiceLocator MyServiceLocator { get; set; }

    #endregion

    /// <summary>
    /// Update size of layout group to be fitted to current fields
    /// </summary>
    public void FixLayout()
    {
        // Rebuilds now instead of at the next layout pass, so the board's size fits the new rows
        // in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutTransform);
    }

    /// <summary>
    /// Add order sign as current one to orders manager
    /// </summary>
    public void CustomAwake()
    {
        _ordersManager.AddOrderSign(this);
    }
    
    /// <summary>
    /// Set additional info fields from given contents as prefab to order sign
    /// </summary>
    /// <param name="contents"></param>
    public void SetOrderText(List<AdditionalInfoFieldContent> contents)
    {
        // Each call replaces the shown rows rather than adding to them. An empty list leaves the
        // board blank.
        DestroySpawnedObjects();

        foreach (var content in contents)
        {
            AdditionalInfoField field = Instantiate(_additionalInfoFieldPrefab, _layoutTransform);
            field.Initialize(content);
            // Zero duration and zero wait show the row at once, without a fade.
            field.Toggle(true, 0f, 0f);
            
            // Tracked so FadeActiveFields and DestroySpawnedObjects can reach it later.
            _spawnedObjects.Add(field.gameObject);
        }
        
        FixLayout();
    }
    
    /// <summary>
    /// Set additional info field from given content as prefab to order sign
    /// </summary>
    /// <param name="content"></param>
    public void SetOrderText(AdditionalInfoFieldContent content)
    {
        DestroySpawnedObjects();

        AdditionalInfoField field = Instantiate(_additionalInfoFieldPrefab, _layoutTransform);
        field.Initialize(content);
        field.Toggle(true, 0f, 0f);
        
        _spawnedObjects.Add(field.gameObject);
        
        FixLayout();
    }
    
    /// <summary>
    /// Fade in or fade out active spawned fields
    /// </summary>
    /// <param name="toggle"></param>
    /// <param name="duration"></param>
    /// <param name="waitBefore"></param>
    public void FadeActiveFields(bool toggle, float duration, float waitBefore = 0f)
    {
        foreach (var item in _spawnedObjects)
        {
            // Objects without an AdditionalInfoField are skipped.
            if (item.TryGetComponent(out AdditionalInfoField additionalInfoField))
            {
                additionalInfoField.Toggle(toggle, duration, waitBefore);
            }
        }
    }

    /// <summary>
    /// Destoy spawned fields and clear list
    /// </summary>
    public void DestroySpawnedObjects()
    {
        foreach (var item in _spawnedObjects)
        {
            // Unity destroys the object at the end of the frame, but the list is cleared now, so
            // later calls in this frame no longer see these rows.
            Destroy(item);
        }
        
        _spawnedObjects.Clear();
    }
    #endregion

    #region Private Members

    private List<GameObject> _spawnedObjects = new List<GameObject>();

    #endregion
}
