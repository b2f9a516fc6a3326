/*
 * One selectable row in the packaging list that shows a layout's name and shape type and, when
 * clicked, hands that layout to the packaging machine.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PackingElementUI : MonoBehaviour
{
    [SerializeField] 
    private TextMeshProUGUI _packageName;
    [SerializeField] 
    private TextMeshProUGUI _packageType;
    [SerializeField] 
    private Button _button;
    [SerializeField]
    private UITooltipTrigger _tooltipTrigger;

    private PackagingLayoutSaveInfo _saveLayoutInfo;
    private PackagingMachine        _pacackingMachine;
    private PackingMachineSelectUI  _packingMachineSelectUI;

    public void Initialize(PackagingMachine packagingMachine, PackagingLayoutSaveInfo saveLayoutInfo, PackingMachineSelectUI pressSelectShapeUI, bool active)
    {
        if (packagingMachine == null || saveLayoutInfo == null) return;

        // Inactive rows have the button disabled and the tooltip trigger enabled. Active rows have
        // the reverse, so the tooltip appears only on rows that cannot be chosen.
        _button.interactable = active;
        _tooltipTrigger.enabled = !active;

        _packingMachineSelectUI = pressSelectShapeUI;
        _pacackingMachine = packagingMachine;
        _saveLayoutInfo = saveLayoutInfo;
        
        _packageName.text = _saveLayoutInfo.PackagingName;
        _packageType.text = $"({TranslationKeys.GetTranslation(TranslationKeys.BaseShapeType, _saveLayoutInfo.PackageType.ToString())})";
    }

    /// <summary>
    /// Relies on Initialize having stored the machine, the layout and the window. It passes the
    /// layout to the machine and then closes the selection window.
    /// </summary>
    public void OnLoad()
    {
        _pacackingMachine.SetPackageInfo(_saveLayoutInfo);
        _packingMachineSelectUI.CloseThisWindow();
    }
}
