/*
 * Declares an empty MonoBehaviour that other code can detect by its type.
 */
using UnityEngine;

public class DontChangeLayerOnThisItem : MonoBehaviour
{

}
