/*
 * An AudioEvent asset is a database element whose entries are AudioEventVariant objects; other
 * components pick a random variant from its EntryList.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AudioEvent", menuName = "ScriptableObjects/Audio/Event")]
public class AudioEvent : DatabaseElement<AudioEventVariant>
{
    public override List<string> GetPath()
    {
        throw new System.NotImplementedException();
    }
}
