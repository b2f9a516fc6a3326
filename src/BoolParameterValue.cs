/*
 * Creatable asset type that stores a serialized bool as a parameter value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Bool", menuName =  "ScriptableObjects/Items/Ingredients/Additional Parameter Values/Bool")]
public class BoolParameterValue : AdditionalParameterValue<bool>
{
}
