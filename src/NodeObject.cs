/*
 * An asset holding one serialized NodeSequence. The FormerlySerializedAs attributes let data
 * stored under sequenceNode or behaviourNodeSequence load into this field.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class NodeObject : ScriptableObject
{
    [FormerlySerializedAs("sequenceNode")]
    [FormerlySerializedAs("behaviourNodeSequence")]
    [SerializeField] private NodeSequence nodeSequence;
}
