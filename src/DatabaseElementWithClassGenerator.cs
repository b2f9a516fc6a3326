/*
 * Abstract database element for Unity Object types, declaring no members of its own.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public abstract class DatabaseElementWithClassGenerator<T> : DatabaseElement<T> where T : Object 
{


}
