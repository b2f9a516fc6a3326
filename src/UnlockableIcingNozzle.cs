/*
 * An Unlockable that also carries a nozzle shape, Circle by default, and an index, both exposed
 * read-only.
 */
using UnityEngine;
using Cinemachine;
using Sirenix.OdinInspector;

public class UnlockableIcingNozzle : Unlockable
{
    [SerializeField] private NozzleShape _nozzleShape = NozzleShape.Circle;
    [SerializeField] private int _nozzleIndex;

    public NozzleShape NozzleShape { get { return _nozzleShape; } }
    public int NozzleIndex { get { return _nozzleIndex; } }
}
