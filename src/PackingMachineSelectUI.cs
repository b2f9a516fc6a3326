/*
 * Fills the packaging selection window for a given base shape. It collects every layout whose
 * package type fits that shape, then creates one row per known layout. Rows whose layout is in the
 * fitting set are clickable, and the rest are shown disabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class PackingMachineSelectUI : BaseSelectUI
{
    [SerializeField]
    private PackingElementUI _packingElementUIPrefab;

    private PackagingMachine _packagingMachine;
    
    public void InitializeWindow(UnityAction onBack, PackagingMachine packagingMachine, BaseShape baseShape)
    {
        _onBack = onBack;
        _backButton.onClick.AddListener(_onBack);
        
        _packagingMachine = packagingMachine;
        
        // Keeps only the package/shape pairings that the designer manager reports as fitting the
        // given base shape.
        PackageAndChocolateShapeFitting[] packageAndShapeFittings = _designerManager.PackagesFittings
        .Where(x => _designerManager.CheckPackageFitting(x.PackageType, baseShape))
        .ToArray();
        
        CreateShapes(packageAndShapeFittings);
    }

    private void CreateShapes(PackageAndChocolateShapeFitting[] fittings)
    {
        List<PackagingLayoutSaveInfo> packages = new();
        
        foreach (PackageAndChocolateShapeFitting fitting in fittings)
        {
            // If the fitting types are A and B, every saved layout of type A or B joins the list.
            // A layout of type C is still listed below, but its row is inactive.
            PackagingLayoutSaveInfo[] elementsLayouts = _designerManager.PackagingElementsLayouts.Where(info => info.PackageType == fitting.PackageType).ToArray();
            
            packages.AddRange(elementsLayouts);
        }

        foreach (PackagingLayoutSaveInfo saveInfo in _designerManager.PackagingElementsLayouts)
        {
            Instantiate(_packingElementUIPrefab, _contentParent).Initialize(_packagingMachine, saveInfo, this, packages.Contains(saveInfo));
        }
    }
}
