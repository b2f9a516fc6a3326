/*
 * Defines a padlock database asset that can be created from the editor's asset menu; it holds a
 * serialized padlock list and returns an empty path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "PadlocksDatabase", menuName = "ScriptableObjects/Padlock/PadlocksDatabase")]
public class PadlocksDatabase : DatabaseElement<Padlock>
{
    public List<Padlock> ControllerInterface = new List<Padlock>();
    public override List<string> GetPath()
    {
        return new List<string>();
    }
}
