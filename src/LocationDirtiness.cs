/*
 * Keeps a running dirt total from the IDirt objects registered with a location. It shows the total
 * as a material color blended from _startColor to _endColor, and as optional percentage text. Each
 * add or remove is also forwarded to the LocationDirtiness of the location that this object's
 * LocationChecker currently reports, so totals pass up to enclosing locations.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class LocationDirtiness : MonoBehaviour, IServiceLocatorComponent, IAwake
{
    [SerializeField] private List<IDirt> dirtInLocation = new();
    [SerializeField] private MeshRenderer _locationMeshRenderer;
    [SerializeField] private TextMeshProUGUI _tmp; 
    [SerializeField] private Color _startColor;
    [SerializeField] private Color _endColor;
    [ServiceLocatorComponent] private LocationChecker _locationChecker;
    
    public ServiceLocator MyServiceLocator {get; set; }
    
    private float _dirtinessLevel;
    public float LocationDirtLevel => _dirtinessLevel;
    [field: SerializeField]
    public float MaxDirtLevel { get; private set; }
    
    public void CustomAwake()
    {
        SetLocationColor();
    }
    public void AddDirt(IDirt dirt)
    {
        // Duplicates are ignored, so each dirt counts once; removal subtracts only for dirt
        // actually held.
        if (dirtInLocation.Contains(dirt)) return;
        
        dirtInLocation.Add(dirt);

        _dirtinessLevel += dirt.DirtInfo.DirtAmount;

        SetLocationColor();
        
        UpdateLocationDirtiness(_dirtinessLevel);
        
        if(_locationChecker.CurrentLocation == null) return;
        
        if(!_locationChecker.CurrentLocation.MyServiceLocator.TryGetServiceLocatorComponent(out LocationDirtiness dirtiness)) return;
        
        dirtiness.AddDirt(dirt);
    }
    public void RemoveDirt(IDirt dirt)
    {
        if(!dirtInLocation.Remove(dirt)) return;

        _dirtinessLevel -= dirt.DirtInfo.DirtAmount;

        SetLocationColor();
        
        UpdateLocationDirtiness(_dirtinessLevel);
        
        if(_locationChecker.CurrentLocation == null) return;
        
        if(!_locationChecker.CurrentLocation.MyServiceLocator.TryGetServiceLocatorComponent(out LocationDirtiness dirtiness)) return;
        
        dirtiness.RemoveDirt(dirt);
    }

    public void SetLocationColor()
    {
        // Example: with MaxDirtLevel 10 and a level of 4, the color is 40% of the way to _endColor
        // and the text reads 40%. Levels above 10 stay at _endColor and 100%.
        _locationMeshRenderer.material.color = Color.Lerp(_startColor, _endColor, Mathf.Clamp(_dirtinessLevel, 0, MaxDirtLevel) / MaxDirtLevel); 

        if (_tmp == null) return; 
        
        _tmp.text = $"Location dirt level {(int)(Mathf.Clamp(_dirtinessLevel / MaxDirtLevel, 0, 1) * 100)}%"; 
    }
    private void UpdateLocationDirtiness(float dirt)
    {
        _dirtinessLevel = dirt;

        SetLocationColor();
    }
    private List<IGrouping<DirtInfo, IDirt>> GetAllDirt()
    {
        // Groups dirt by DirtInfo and orders the groups by total contribution, amount times count,
        // largest first.
        var dirts = dirtInLocation.GroupBy(dirt => dirt.DirtInfo).OrderByDescending(dirt => dirt.Key.DirtAmount * dirt.Count()).ToList();
            
        return dirts;
    }
}
