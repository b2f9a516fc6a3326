/*
 * Holds the design catalogs (chocolate shapes, packages, decorations, stickers and
 * package-to-shape fits) and the player's shape, packaging and decorating layouts, and saves only
 * the layouts not marked as default. Initialize fills each layout list with the base layouts,
 * localizes their names and then appends the saved layouts, and CollectData writes the non-default
 * ones back. Adding a shape or packaging layout checks a designer achievement, while StartDesign
 * and EndDesign only invoke their callbacks. The serializable helper classes describe catalog
 * entries, and each gets a GUID only when it has none.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Sirenix.OdinInspector;

public class DesignerManager : MonoBehaviour, IServiceLocatorComponent, ISaveable<SaveData>
{
    [ServiceLocatorComponent] private StatsManager _statsManager;
    
    [SerializeField] private ActionStat _designerAchievement;
    [SerializeField] private BaseDesignLayouts _baseLayouts;
    [SerializeField] private ShapesStyle[] _designShapesStyles;

    [SerializeField] private BaseChocolateShape[] _baseChocolates;

    [SerializeField] private DecoratingElementInfo[] _decoratingElementsInfo;

    [SerializeField] private PackagingDesignElement _designElement;
    
    [SerializeField] private List<PackagingElementInfo> _packagingElementsInfo;

    [SerializeField] private Package[] _packages;

    [SerializeField] private PackageAndChocolateShapeFitting[] _packagesFittings;

    /// <summary>
    /// An inclusive, 1-based span of indices into _icons and _materials, used by CreateStickers.
    /// </summary>
    [SerializeField] private Vector2 _range;

    [SerializeField] private List<Sprite> _icons;

    [SerializeField] private List<Material> _materials;

    /// <summary>
    /// Live layout lists. Initialize appends to them without clearing, so running it twice repeats
    /// the base layouts.
    /// </summary>
    public List<ShapeLayoutSaveInfo> ShapeLayouts = new List<ShapeLayoutSaveInfo>();
    public List<PackagingLayoutSaveInfo> PackagingElementsLayouts = new List<PackagingLayoutSaveInfo>();
    public List<DecoratingLayoutSaveInfo> DecoratingElementsLayouts = new List<DecoratingLayoutSaveInfo>();

    public ServiceLocator MyServiceLocator { get; set; }

    /// <summary>
    /// Built on each access by concatenating every style's infos in style order.
    /// </summary>
    public DesignShapeInfo[] DesignShapesInfos
    {
        get
        {
            List<DesignShapeInfo> infos = new List<DesignShapeInfo>();
            foreach (var designShapesStyle in _designShapesStyles)
            {
                infos.AddRange(designShapesStyle.DesignShapesInfo);
            }

            return infos.ToArray();
        }
    }

    public List<PackagingElementInfo> PackagingElementsInfo => _packagingElementsInfo;

    public DecoratingElementInfo[] DecoratingElementsInfo => _decoratingElementsInfo;

    public Package[] Packages => _packages;

    public BaseChocolateShape[] BaseChocolates => _baseChocolates;

    public PackageAndChocolateShapeFitting[] PackagesFittings => _packagesFittings;

    public PackagingDesignElement DesignElement => _designElement;

    /// <summary>
    /// These are public delegate fields, not events, so any holder can also reassign or invoke them
    /// directly.
    /// </summary>
    public Action OnStartDesign;
    public Action OnEndDesign;

    /// <summary>
    /// Adds the layout and then re-checks the achievement; decorating layouts never trigger this
    /// check.
    /// </summary>
    public void AddShapeLayout(ShapeLayoutSaveInfo saveShapesInfo)
    {
        ShapeLayouts.Add(saveShapesInfo);
        CheckAchievementStat();
    }
    /// <summary>
    /// List.Remove drops only the first equal entry and does nothing when the entry is absent; an
    /// awarded stat is not taken back.
    /// </summary>
    public void RemoveShapeLayout(ShapeLayoutSaveInfo saveShapesInfo)
    {
        ShapeLayouts.Remove(saveShapesInfo);
    }

    public void AddPackagingLayout(PackagingLayoutSaveInfo savePackagingInfo)
    {
        PackagingElementsLayouts.Add(savePackagingInfo);
        CheckAchievementStat();
    }
    public void RemovePackagingLayout(PackagingLayoutSaveInfo savePackagingInfo)
    {
        PackagingElementsLayouts.Remove(savePackagingInfo);
    }
    
    public void AddDecoratingLayout(DecoratingLayoutSaveInfo savePackagingInfo)
    {
        DecoratingElementsLayouts.Add(savePackagingInfo);
    }
    public void RemoveDecoratingLayout(DecoratingLayoutSaveInfo savePackagingInfo)
    {
        DecoratingElementsLayouts.Remove(savePackagingInfo);
    }

    public void StartDesign()
    {
        OnStartDesign?.Invoke();
    }
    
    public void EndDesign()
    {
        OnEndDesign?.Invoke();
    }

    /// <summary>
    /// Uses the first fitting entry for the package type; a type with no entry fits no shape.
    /// </summary>
    public bool CheckPackageFitting(PackageType package, BaseShape shape)
    {
        var packageFit =  _packagesFittings.FirstOrDefault(x => x.PackageType == package);
        if (packageFit == null)
        {
            return false;
        }

        return packageFit.Shapes.Contains(shape);
    }
    
    #region ISaveable
    /// <summary>
    /// Clears the save's three lists and refills them, skipping entries with IsDefault set, because
    /// Initialize re-adds the base layouts on load.
    /// </summary>
    public SaveData CollectData(SaveData data)
    {
        data.ShapeLayouts.Clear();
        data.PackagingLayouts.Clear();
        data.DecoratingElementsLayouts.Clear();
        
        foreach (var savedInfo in ShapeLayouts)
        {
            if (savedInfo.IsDefault)
            {
                continue;
            }
            
            data.ShapeLayouts.Add(savedInfo);
        }

        foreach (var savedInfo in PackagingElementsLayouts)
        {
            if (savedInfo.IsDefault)
            {
                continue;
            }

            data.PackagingLayouts.Add(savedInfo);
        }
        
        foreach (var savedInfo in DecoratingElementsLayouts)
        {
            if (savedInfo.IsDefault)
            {
                continue;
            }

            data.DecoratingElementsLayouts.Add(savedInfo);
        }

        return data;
    }

    /// <summary>
    /// Base layouts are added and localized first. Saved layouts are appended afterwards, so they
    /// do not go through SetNameByLocalized. A null save leaves only the base layouts.
    /// </summary>
    public void Initialize(SaveData save)
    {
        ShapeLayouts.AddRange(_baseLayouts.ShapeLayouts);
        PackagingElementsLayouts.AddRange(_baseLayouts.PackagingElementsLayouts);
        DecoratingElementsLayouts.AddRange(_baseLayouts.DecoratingElementsLayouts);

        foreach (var shapeLayout in ShapeLayouts)
        {
            shapeLayout.SetNameByLocalized();
        }
        foreach (var packagingLayout in PackagingElementsLayouts)
        {
            packagingLayout.SetNameByLocalized();
        }
        foreach (var decoratingLayout in DecoratingElementsLayouts)
        {
            decoratingLayout.SetNameByLocalized();
        }

        if (save == null)
        {
            return;
        }
        
        PackagingElementsLayouts.AddRange(save.PackagingLayouts);
        ShapeLayouts.AddRange(save.ShapeLayouts);
        DecoratingElementsLayouts.AddRange(save.DecoratingElementsLayouts);
    }
    #endregion

    /// <summary>
    /// Needs at least 10 entries in both lists, base layouts included. Example: 12 shape layouts
    /// and 9 packaging layouts award nothing. Once the threshold is reached, every later add calls
    /// AddStat again.
    /// </summary>
    private void CheckAchievementStat()
    {
        if (ShapeLayouts.Count < 10 || PackagingElementsLayouts.Count < 10)
        {
            return;
        }

        _statsManager.AddStat(_designerAchievement);
    }

    /// <summary>
    /// Creates one sticker per index from _range.x to _range.y inclusive and reads element i - 1,
    /// so a range of 1 to 3 uses elements 0, 1 and 2. Entries with a missing icon or material are
    /// skipped, each sticker gets a fresh GUID, and all are appended to the existing packaging
    /// elements. A range beyond either list's count throws.
    /// </summary>
    private void CreateStickers()
    {
        List<PackagingElementInfo> stickers = new List<PackagingElementInfo>();
        
        for (int i = (int)_range.x; i <= (int)_range.y; i++)
        {
            if (_icons[i - 1] == null || _materials[i - 1] == null)
            {
                continue;
            }
            
            PackagingElementInfo sticker = new PackagingElementInfo();

            sticker.Icon = _icons[i - 1];
            sticker.DecalMaterial = _materials[i - 1];
            
            sticker.SetGuid();
            
            stickers.Add(sticker);
        }
        
        _packagingElementsInfo.AddRange(stickers);
    }
}

/// <summary>
/// Paper option for a package: a localized name, the material to render and its pattern.
/// </summary>
[Serializable]
public class PaperMaterial
{
    public LocalizedString MaterialName;
    public Material Material;
    public PaperPattern Pattern;
}

[Serializable]
public class Package
{
    public LocalizedString PackageName;
    public DesignBaseItem PackagePrefab;
    public PackageType PackageType;
    public PaperMaterial[] PaperMaterials;

    [SerializeField]
    public string Guid;

    /// <summary>
    /// Keeps an existing GUID and creates one only when it is null or empty, so repeated calls give
    /// the same value.
    /// </summary>
    public void SetGuid()
    {
        if (!_guidIsEmpty)
        {
            return;
        }

        Guid = System.Guid.NewGuid().ToString();
    }
    
    private bool _guidIsEmpty
    {
        get { return string.IsNullOrEmpty(Guid); }
    }
}


[Serializable]
public class BaseChocolateShape
{
    public LocalizedString ShapeName;
    public DesignBaseItem DesignPrefab;
    public DesignBaseItem FinalProductPrefab;
    public BaseShape ShapeType;

    [SerializeField] 
    public string Guid;

    /// <summary>
    /// Same rule as Package.SetGuid: an existing GUID is never replaced.
    /// </summary>
    public void SetGuid()
    {
        if (!_guidIsEmpty)
        {
            return;
        }

        Guid = System.Guid.NewGuid().ToString();
    }
    
    private bool _guidIsEmpty
    {
        get { return string.IsNullOrEmpty(Guid); }
    }
}


/// <summary>
/// Style-wide settings that the private helpers copy onto every contained shape info; the inspector
/// limits reputation to 0–5 and space cost to 1–10.
/// </summary>
[Serializable]
public class ShapesStyle
{
    public ChocolateDesignShapeType Style;
    [SerializeField] private Sprite DefaultIcon;
    [SerializeField, Range(0, 5)] private int Reputation;
    [SerializeField, Range(1, 10)] private int SpaceCost;

    [SerializeField]
    public DesignShapeInfo[] DesignShapesInfo;

    private void SetStyleToAll()
    {
        foreach (var info in DesignShapesInfo)
        {
            info.ChocolateDesignShapeType = Style;
        }
    }
    private void SetGuidToAll()
    {
        foreach (var info in DesignShapesInfo)
        {
            info.SetGuid();
        }
    }
    private void SetDefaultToAll()
    {
        foreach (var info in DesignShapesInfo)
        {
            info.Icon = DefaultIcon;
        }
    }
    private void SetReputationToAll()
    {
        foreach (var info in DesignShapesInfo)
        {
            info.ReputationLevel = Reputation;
        }
    }
    private void SetSpaceCostToAll()
    {
        foreach (var info in DesignShapesInfo)
        {
            info.PlaceCost = SpaceCost;
        }
    }
}

/// <summary>
/// Lists the base shapes a package type accepts; CheckPackageFitting reads only the first entry for
/// each type.
/// </summary>
[Serializable]
public class PackageAndChocolateShapeFitting
{
    public PackageType PackageType;
    public BaseShape[] Shapes;
}
