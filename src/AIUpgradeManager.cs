/*
 * Tracks which AI function types are unlocked and mirrors that state onto an optional
 * UpgradeableParts object, which shows, hides or previews the matching parts. Only types in the
 * allowed list can ever be unlocked. UnlockFunction records the type first, then activates its
 * part and plays the install sound on the AI controller's Nougat when those exist. Parts may be
 * registered after unlocking, so RegisterUpgradeableParts resyncs them from the list. Saving
 * writes the unlocked list into SaveData, and loading replays it through UnlockFunctions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIUpgradeManager : MonoBehaviour, IServiceLocatorComponent, ISaveable<SaveData>
{
    [ServiceLocatorComponent] private AIController _aIController;
    [ServiceLocatorComponent] private StatsManager _statsManager;
    
    [SerializeField] private ActionStat _addModuleStat;
    
    /// <summary>
    /// Only types listed here can be unlocked or previewed as holograms; any other type is ignored
    /// without error.
    /// </summary>
    [SerializeField] private List<AIFunctionType> _allowedFunctions = new();
    [SerializeField] private List<AIFunctionType> _unlockedFunctions = new();
    /// <summary>
    /// Types that AreFunctionsUnlocked skips when its caller asks to ignore optional features.
    /// </summary>
    [SerializeField] private List<AIFunctionType> _optionalFunctions = new();
    
    public AIDockingStation DockingStation { get; private set; }
    public List<AIFunctionType> UnlockedFunctions => _unlockedFunctions;
    public List<AIFunctionType> AllowedFunctions => _allowedFunctions;
    public ServiceLocator MyServiceLocator { get; set; }
    
    private UpgradeableParts _upgradeableParts;
    
    public void RegisterDockingStation(AIDockingStation aiDockingStation)
    {
        DockingStation = aiDockingStation;
    }
    public void RegisterUpgradeableParts(UpgradeableParts upgradeableParts)
    {
        if (upgradeableParts == null) return;

        _upgradeableParts = upgradeableParts;
        
        // Every part is hidden first and then only unlocked ones are shown, so the parts match the
        // list whatever state they were in before.
        _upgradeableParts.DeactivateAllParts(false);
        
        _upgradeableParts.ActivateParts(_unlockedFunctions.ToArray());
    }
    public bool ToggleHologram(AIFunctionType functionType, bool state)
    {
        if(_upgradeableParts == null) return false;

        // Holograms are only for functions that can still be unlocked, so an already unlocked or
        // disallowed type returns false without touching the parts.
        if(_unlockedFunctions.Contains(functionType)) return false; 

        if(!_allowedFunctions.Contains(functionType)) return false; 
        
        return _upgradeableParts.ToggleHologram(functionType, state);
    }
    public void UnlockFunction(AIFunctionType functionType)
    {
        if(functionType == AIFunctionType.None) return;
        
        if(_unlockedFunctions.Contains(functionType)) return;
        
        if(!_allowedFunctions.Contains(functionType)) return;
        
        // The type is recorded before the parts check, so unlocking works with no parts registered
        // and RegisterUpgradeableParts shows the part later.
        _unlockedFunctions.Add(functionType);

        if (_upgradeableParts == null) return;
        
        _upgradeableParts.ActivatePart(functionType);

        if (_aIController?.Nougat == null) return;
        
        _aIController.Nougat.PlayAudioModuleInstall();
    }
    public bool IsFunctionUnlocked(AIFunctionType functionType)
    {
        if(functionType == AIFunctionType.None) return false;
        
        return _unlockedFunctions.Count != 0 && _unlockedFunctions.Contains(functionType);
    }
    public bool AreFunctionsUnlocked(bool ignoreOptionalFeatures = false, params AIFunctionType[] functionTypes)
    {
        if(functionTypes.Length == 0) return true;
        
        if(_unlockedFunctions.Count == 0) return false;
        
        foreach (var functionType in functionTypes)
        {
            if(ignoreOptionalFeatures && _optionalFunctions.Contains(functionType)) continue;

            if (!IsFunctionUnlocked(functionType)) return false;
        }

        return true;
    }
    public void UnlockFunctions(params AIFunctionType[] functionTypes)
    {
        foreach (var functionType in functionTypes)
        {
            UnlockFunction(functionType);
            
            // AddStat runs for every type passed, even those UnlockFunction rejected as None,
            // duplicate or disallowed; unlocking one type twice records two stats.
            AddStat(functionType);
        }
    }
    private void AddStat(AIFunctionType aIFunction)
    {
        if(_addModuleStat == null) return;
        
        var data = new AIFunctionTypeActionStatData(aIFunction);
        
        // Records one _addModuleStat entry carrying the function type; nothing is recorded when no
        // stat asset is assigned.
        _statsManager.AddStat(_addModuleStat, data);
    }
    public void UnlockAllFunctions()
    {
        // Passes every enum value, including None. Only allowed types end up unlocked, but AddStat
        // still runs once per value.
        UnlockFunctions(((AIFunctionType[])System.Enum.GetValues(typeof(AIFunctionType))));
    }
    public void LockAllFunctions()
    {
        // The list is cleared before the parts check, so locking still works when no parts are
        // registered.
        _unlockedFunctions.Clear();
        
        if (_upgradeableParts == null) return;
        
        _upgradeableParts.DeactivateAllParts(false);
    }
    public void LockFunction(AIFunctionType functionType)
    {
        if(functionType == AIFunctionType.None) return;
        
        if(!_unlockedFunctions.Contains(functionType)) return;
        
        _unlockedFunctions.Remove(functionType);
        
        if(_upgradeableParts == null) return;
        
        _upgradeableParts.DeactivatePart(functionType);
    }
    public void LockFunction(params AIFunctionType[] functionTypes)
    {
        foreach (var functionType in functionTypes)
        {
            LockFunction(functionType);
        }
    }
    public void LockAllFunctionsExcept(params AIFunctionType[] functionTypes)
    {
        // Unlocking the kept types again also records their stats again and can replay the install
        // sound.
        LockAllFunctions();
        
        UnlockFunctions(functionTypes);
    }
    public SaveData CollectData(SaveData data)
    {
        // A List is a reference type, so later locks and unlocks change what this SaveData holds
        // until it is written.
        data.AIUnlockedFunctions = _unlockedFunctions;

        return data;
    }
    public void Initialize(SaveData save)
    {
        if(save == null) return;

        // Saved types are added to whatever is already unlocked rather than replacing it, and a
        // stat is recorded for each one.
        UnlockFunctions(save.AIUnlockedFunctions.ToArray());
    }
}
