/*
 * Holds sprites as a database asset created from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Sprite Database", menuName = "ScriptableObjects/Icons/Sprite Database ")]
public class SpriteDatabase : DatabaseElement<Sprite>
{
}
