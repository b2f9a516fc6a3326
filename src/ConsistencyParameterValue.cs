/*
 * Creatable asset type that stores a serialized Consistency as a parameter value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Consistency", menuName =  "ScriptableObjects/Items/Ingredients/Additional Parameter Values/Consistency")]
public class ConsistencyParameterValue : AdditionalParameterValue<Consistency>
{
}
