using I2.Loc;
using Rewired;
using UnityEngine;

/// <summary>
/// One input action shown in a controls hint: its name for the player and the Rewired action
/// (for an axis, which half of it).
/// </summary>
[CreateAssetMenu(fileName = "Key Binding Setting", menuName = "ScriptableObjects/Settings/Key Binding Setting")]
public class KeyBindingSettingAsset : ScriptableObject
{
    [SerializeField] private LocalizedString _displayedName;
    [SerializeField] private int _actionId;
    [SerializeField] private bool _isAxis;
    [SerializeField] private AxisRange _axisRange = AxisRange.Full;

    public string DisplayedName => _displayedName;
    public int ActionId => _actionId;
    public bool IsAxis => _isAxis;
    public AxisRange AxisRange => _axisRange;
}
