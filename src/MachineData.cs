/*
 * Snapshots a machine into one record: its MachinePart and MachineElement components, collected
 * from its children once in the constructor, together with its item data. ServiceLocator is
 * null-safe, but Name and ID read Machine directly. ID falls back to the machine name when there
 * is no item data container.
 */
using System.Collections.Generic;
using System.Linq;
[System.Serializable]
public class MachineData
{
    public Machine Machine { get; set; }
    public ServiceLocator ServiceLocator => Machine == null ? null : Machine.MyServiceLocator;
    public List<MachinePart> Parts { get; set; }
    public List<MachineElement> Elements { get; set; }
    public string Name => Machine.Name;
    public string ID
    {
        get
        {
            if (ItemDataContainer == null)
                return Machine.Name;
            return ItemDataContainer.ItemData.Id;
        }
    }
    public ItemDataContainer ItemDataContainer { get; set; }

    [UnityEngine.SerializeField]
    private List<MachinePart> _machineParts = new();

    public MachineData(Machine machine, ItemDataContainer itemDataContainer)
    {
        Machine = machine;
        ItemDataContainer = itemDataContainer;
        // Parts and Elements are gathered once here, so children added later are not included.
        Parts = Machine.GetComponentsInChildren<MachinePart>().ToList();
        Elements = Machine.GetComponentsInChildren<MachineElement>().ToList();
    }
}
