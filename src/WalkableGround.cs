/*
 * Builds its selector dictionary on Start and exposes it as audio variants keyed by string.
 */
using System.Collections.Generic;
using UnityEngine;

public class WalkableGround : DatabaseSelector<AudioEvent, AudioEventVariant>
{
    public Dictionary<string, AudioEventVariant> AudioDictionary => activeDict;

    public void Start()
    {
        GenerateDictionary();
    }
}
