/*
 * Editor-created asset that stores a dirt entry's name and amount.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "DirtInfo ", menuName = "ScriptableObjects/Dirt/DirtInfo")]
public class DirtInfo : SerializedScriptableObject
{
	public string DirtName;
    public float DirtAmount;
}
